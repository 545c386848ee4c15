namespace PrireNor.PM.BusinessEntities
{
    /// <summary>
    /// A diagram or sub-process left open in the modeler
    /// </summary>
    public class OpenedElement
    {
        public string IdDiagram { get; set; }

        public string IdSubprocess { get; set; }

        public OpenedElementType Type { get; set; }
    }
}
