using System.Collections.Generic;
using Action = PrireNor.PM.BusinessEntities.Actions.Action;
using Object = PrireNor.PM.BPMN.Object;

namespace PrireNor.PM.BusinessEntities.Interfaces
{
    /// <summary>
    /// The actions of the project's elements
    /// </summary>
    public interface IActionManager
    {
        Dictionary<Object, Action> Actions { get; }

        void import(string fileName, Project project);
    }
}
