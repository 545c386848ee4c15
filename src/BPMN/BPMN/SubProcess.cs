namespace PrireNor.PM.BPMN
{
    /// <summary>
    /// A sub-process activity
    /// </summary>
    public abstract class SubProcess : GraphicalElement
    {
    }
}
