/*
 * Defines the root XPDL Package element, which XmlSerializer maps to and from XML with scalar
 * attributes and three wrapped lists.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PrireNor.PM.XPDL
{
    /// <summary>
    /// XPDL 2 Package: one diagram
    /// </summary>
    [XmlRoot("Package")]
    public class PackageType
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public bool MainPackage { get; set; }

        [XmlAttribute]
        public bool OnlyOneProcess { get; set; }

        /// <summary>
        /// Each list is written as a wrapper element named after the property, containing one
        /// Participant element per entry.
        /// </summary>
        [XmlArrayItem("Participant")]
        public List<ParticipantType> Participants { get; set; } = new List<ParticipantType>();

        /// <summary>
        /// Each Pool names an entry of WorkflowProcesses through its Process attribute.
        /// </summary>
        [XmlArrayItem("Pool")]
        public List<PoolType> Pools { get; set; } = new List<PoolType>();

        [XmlArrayItem("WorkflowProcess")]
        public List<ProcessType> WorkflowProcesses { get; set; } = new List<ProcessType>();
    }
}
