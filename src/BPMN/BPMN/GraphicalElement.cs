namespace PrireNor.PM.BPMN
{
    /// <summary>
    /// An element drawn in a diagram
    /// </summary>
    public class GraphicalElement
    {
        public Object Id { get; set; } = new Object();

        public string Name { get; set; }
    }
}
