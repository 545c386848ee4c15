using System.Collections.Generic;
using PrireNor.PM.BPMN;

namespace PrireNor.PM.BusinessEntities
{
    /// <summary>
    /// The elements documented of a pool or embedded sub-process
    /// </summary>
    public class ProcessDocSettings
    {
        public GraphicalElement Process { get; set; }

        public List<GraphicalElement> Elements { get; set; } = new List<GraphicalElement>();
    }
}
