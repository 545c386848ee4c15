using System.Collections.Generic;

namespace PrireNor.PM.BusinessEntities
{
    /// <summary>
    /// What the documentation shows of a diagram, pool or embedded sub-process
    /// </summary>
    public class DocumentationSettings
    {
        public object Element { get; set; }

        public List<ProcessDocSettings> Settings { get; set; } = new List<ProcessDocSettings>();
    }
}
