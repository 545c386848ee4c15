using System.Collections.Generic;
using System.Xml.Serialization;

namespace PrireNor.PM.XPDL
{
    /// <summary>
    /// XPDL 2 ActivitySet: the activities of a BlockActivity
    /// </summary>
    public class ActivitySetType
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlArrayItem("Activity")]
        public List<ActivityType> Activities { get; set; } = new List<ActivityType>();
    }
}
