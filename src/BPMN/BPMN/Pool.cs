namespace PrireNor.PM.BPMN
{
    /// <summary>
    /// A pool and the process it holds
    /// </summary>
    public class Pool : GraphicalElement
    {
        public Process ProcessRef { get; set; }

        public bool MainPool { get; set; }

        public bool BoundaryVisible { get; set; }

        /// <summary>
        /// Gets an element of the pool's process at any depth
        /// </summary>
        /// <param name="id">Element identifier</param>
        /// <returns>The element, or null</returns>
        public GraphicalElement GetElement(string id)
        {
            return EmbeddedSubProcess.findElement(ProcessRef.GraphicalElements, id);
        }
    }
}
