using System;

namespace PrireNor.PM.CustomProperties
{
    /// <summary>
    /// The value of a custom property for an element
    /// </summary>
    [Serializable]
    public class CustomPropertyValue
    {
        public Guid CustomPropertyId { get; set; }

        public string Content { get; set; }
    }
}
