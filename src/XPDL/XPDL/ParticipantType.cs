/*
 * Holds one participant's identifier and name as XML attributes; the adapter requires the
 * identifier to be a GUID.
 */
using System.Xml.Serialization;

namespace PrireNor.PM.XPDL
{
    /// <summary>
    /// XPDL 2 Participant
    /// </summary>
    public class ParticipantType
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }
    }
}
