namespace PrireNor.PM.BPMN
{
    /// <summary>
    /// A sub-process that calls the process of another diagram
    /// </summary>
    public class ReusableSubProcess : SubProcess
    {
        public BusinessProcessDiagram DiagramRef { get; set; }

        public Process ProcessRef { get; set; }
    }
}
