namespace PrireNor.PM.BPMN
{
    /// <summary>
    /// A participant of the project's processes
    /// </summary>
    public class Participant
    {
        public Object Id { get; set; } = new Object();

        public string Name { get; set; }
    }
}
