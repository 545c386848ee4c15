/*
 * Describes one XPDL activity. The adapter checks BlockActivity before Implementation, so an
 * activity carrying both is read as an embedded sub-process.
 */
using System.Xml.Serialization;

namespace PrireNor.PM.XPDL
{
    /// <summary>
    /// XPDL 2 Activity
    /// </summary>
    public class ActivityType
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        public BlockActivityType BlockActivity { get; set; }

        public ImplementationType Implementation { get; set; }
    }
}
