using System;
using System.Collections;
using PrireNor.PM.CustomProperties;

namespace PrireNor.PM.BusinessEntities.Interfaces
{
    /// <summary>
    /// The project's custom property definitions and their values
    /// </summary>
    public interface ICustomPropertyManager
    {
        /// <summary>
        /// Element identifier to its list of custom property values
        /// </summary>
        Hashtable ElementCustomProperties { get; set; }

        void import(string fileName);

        CustomProperty getCustomProperty(Guid id);
    }
}
