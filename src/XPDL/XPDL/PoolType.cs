using System.Xml.Serialization;

namespace PrireNor.PM.XPDL
{
    /// <summary>
    /// XPDL 2 Pool
    /// </summary>
    public class PoolType
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Identifier of the pool's WorkflowProcess
        /// </summary>
        [XmlAttribute]
        public string Process { get; set; }

        [XmlAttribute]
        public bool BoundaryVisible { get; set; }

        [XmlAttribute]
        public bool MainPool { get; set; }
    }
}
