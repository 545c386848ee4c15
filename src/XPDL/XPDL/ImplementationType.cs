namespace PrireNor.PM.XPDL
{
    /// <summary>
    /// XPDL 2 Implementation of an activity
    /// </summary>
    public class ImplementationType
    {
        public SubFlowType SubFlow { get; set; }
    }
}
