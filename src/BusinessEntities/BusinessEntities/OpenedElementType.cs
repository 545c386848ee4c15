namespace PrireNor.PM.BusinessEntities
{
    /// <summary>
    /// Kind of an opened element
    /// </summary>
    public enum OpenedElementType
    {
        Diagram,
        /// <summary>
        /// The opened element also names a sub-process within its diagram.
        /// </summary>
        Subprocess
    }
}
