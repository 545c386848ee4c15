using System;
using System.Collections.Generic;

namespace PrireNor.PM.BPMN
{
    /// <summary>
    /// A BPMN diagram and its pools
    /// </summary>
    public class BusinessProcessDiagram : ICloneable
    {
        public Object Id { get; set; } = new Object();

        public string Name { get; set; }

        public List<Pool> Pools { get; set; } = new List<Pool>();

        public bool OnlyOneProcess { get; set; }

        /// <summary>
        /// Creates a diagram with this one's name and flag and no pools
        /// </summary>
        public object Clone()
        {
            BusinessProcessDiagram diagram = new BusinessProcessDiagram();
            diagram.CopyFrom(this);
            return diagram;
        }

        /// <summary>
        /// Copies the name and flag of another diagram
        /// </summary>
        /// <param name="diagram">Diagram to copy from</param>
        public void CopyFrom(BusinessProcessDiagram diagram)
        {
            Name = diagram.Name;
            OnlyOneProcess = diagram.OnlyOneProcess;
        }

        /// <summary>
        /// Gets a pool of the diagram
        /// </summary>
        /// <param name="id">Pool identifier</param>
        /// <returns>The pool, or null</returns>
        public Pool GetPool(string id)
        {
            return Pools.Find(pool => pool.Id.ToString() == id);
        }

        /// <summary>
        /// Gets a pool, or an element of any pool at any depth
        /// </summary>
        /// <param name="id">Element identifier</param>
        /// <returns>The element, or null</returns>
        public GraphicalElement GetElement(string id)
        {
            GraphicalElement element = GetPool(id);
            foreach (Pool pool in Pools)
            {
                if (element == null)
                {
                    element = pool.GetElement(id);
                }
            }
            return element;
        }

        /// <summary>
        /// Gets the sub-processes of the pools
        /// </summary>
        /// <param name="recursive">Whether those nested in embedded sub-processes are included</param>
        public List<SubProcess> GetSubProcesses(bool recursive)
        {
            List<SubProcess> subProcesses = new List<SubProcess>();
            foreach (Pool pool in Pools)
            {
                EmbeddedSubProcess.addSubProcesses(pool.ProcessRef.GraphicalElements, recursive, subProcesses);
            }
            return subProcesses;
        }
    }
}
