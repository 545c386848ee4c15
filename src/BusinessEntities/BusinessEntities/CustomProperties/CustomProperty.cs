using System;

namespace PrireNor.PM.CustomProperties
{
    /// <summary>
    /// The definition of a custom property
    /// </summary>
    [Serializable]
    public class CustomProperty
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public CustomPropertyType CustomPropertyType { get; set; }
    }
}
