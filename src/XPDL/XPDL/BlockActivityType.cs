using System.Xml.Serialization;

namespace PrireNor.PM.XPDL
{
    /// <summary>
    /// XPDL 2 BlockActivity: an activity made of an ActivitySet
    /// </summary>
    public class BlockActivityType
    {
        [XmlAttribute]
        public string ActivitySetId { get; set; }
    }
}
