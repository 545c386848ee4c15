using System;

namespace PrireNor.PM.CustomProperties
{
    /// <summary>
    /// A custom property value whose content is the path of an attached file
    /// </summary>
    [Serializable]
    public class AttachmentPropertyValue : CustomPropertyValue
    {
    }
}
