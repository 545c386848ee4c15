/*
 * Describes one workflow process: its top-level activities and, as the adapter writes them, the
 * ActivitySets of nested embedded sub-processes at every depth in one flat list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PrireNor.PM.XPDL
{
    /// <summary>
    /// XPDL 2 WorkflowProcess
    /// </summary>
    public class ProcessType
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlArrayItem("ActivitySet")]
        public List<ActivitySetType> ActivitySets { get; set; } = new List<ActivitySetType>();

        [XmlArrayItem("Activity")]
        public List<ActivityType> Activities { get; set; } = new List<ActivityType>();
    }
}
