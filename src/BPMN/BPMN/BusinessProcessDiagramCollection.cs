using System.Collections.Generic;

namespace PrireNor.PM.BPMN
{
    /// <summary>
    /// The diagrams of a project
    /// </summary>
    public class BusinessProcessDiagramCollection : List<BusinessProcessDiagram>
    {
    }
}
