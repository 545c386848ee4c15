using System.Collections.Generic;

namespace PrireNor.PM.BPMN
{
    /// <summary>
    /// A sub-process whose elements are drawn inside it
    /// </summary>
    public class EmbeddedSubProcess : SubProcess
    {
        public List<GraphicalElement> GraphicalElements { get; set; } = new List<GraphicalElement>();

        /// <summary>
        /// Gets a direct element of the sub-process
        /// </summary>
        /// <param name="id">Element identifier</param>
        /// <returns>The element, or null</returns>
        public GraphicalElement GetGraphicalElement(string id)
        {
            return GraphicalElements.Find(element => element.Id.ToString() == id);
        }

        /// <summary>
        /// Looks for an element among the given ones and inside their embedded sub-processes
        /// </summary>
        internal static GraphicalElement findElement(List<GraphicalElement> elements, string id)
        {
            foreach (GraphicalElement element in elements)
            {
                GraphicalElement found = element.Id.ToString() == id ? element : null;
                if (found == null && element is EmbeddedSubProcess)
                {
                    found = findElement(((EmbeddedSubProcess)element).GraphicalElements, id);
                }
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds the sub-processes among the given elements, and those nested in them when recursive
        /// </summary>
        internal static void addSubProcesses(List<GraphicalElement> elements, bool recursive, List<SubProcess> subProcesses)
        {
            foreach (GraphicalElement element in elements)
            {
                if (element is SubProcess)
                {
                    subProcesses.Add((SubProcess)element);
                }
                if (recursive && element is EmbeddedSubProcess)
                {
                    addSubProcesses(((EmbeddedSubProcess)element).GraphicalElements, recursive, subProcesses);
                }
            }
        }
    }
}
