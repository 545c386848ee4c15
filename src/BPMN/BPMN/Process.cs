using System.Collections.Generic;

namespace PrireNor.PM.BPMN
{
    /// <summary>
    /// The process behind a pool
    /// </summary>
    public class Process
    {
        public Object Id { get; set; } = new Object();

        public List<GraphicalElement> GraphicalElements { get; set; } = new List<GraphicalElement>();

        /// <summary>
        /// Gets a direct element of the process
        /// </summary>
        /// <param name="id">Element identifier</param>
        /// <returns>The element, or null</returns>
        public GraphicalElement GetGraphicalElement(string id)
        {
            return GraphicalElements.Find(element => element.Id.ToString() == id);
        }
    }
}
