using System.Xml.Serialization;

namespace PrireNor.PM.XPDL
{
    /// <summary>
    /// XPDL 2 SubFlow: a call to the WorkflowProcess of another package
    /// </summary>
    public class SubFlowType
    {
        /// <summary>
        /// Identifier of the called WorkflowProcess
        /// </summary>
        [XmlAttribute]
        public string Id { get; set; }

        /// <summary>
        /// Identifier of the package that holds it
        /// </summary>
        [XmlAttribute]
        public string PackageRef { get; set; }
    }
}
