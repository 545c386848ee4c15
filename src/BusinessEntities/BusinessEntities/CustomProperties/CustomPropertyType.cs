namespace PrireNor.PM.CustomProperties
{
    /// <summary>
    /// Kind of a custom property
    /// </summary>
    public enum CustomPropertyType
    {
        Attachment,
        DatabaseSource
    }
}
