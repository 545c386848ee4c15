using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PrireNor.PM.CustomProperties
{
    /// <summary>
    /// Lets BinaryFormatter read only the types that the custom property files hold
    /// </summary>
    public class CustomPropertyBinder : SerializationBinder
    {
        /// <summary>
        /// The types the custom property files hold, down to the generic lists. A type left out
        /// here makes any file that holds it fail to load.
        /// </summary>
        private static readonly Type[] allowedTypes =
        {
            typeof(Hashtable), typeof(Guid), typeof(List<CustomPropertyValue>), typeof(CustomPropertyValue),
            typeof(AttachmentPropertyValue), typeof(List<CustomProperty>), typeof(CustomProperty), typeof(CustomPropertyType)
        };

        /// <summary>
        /// Gets an allowed type by its name, or refuses any other
        /// </summary>
        /// <param name="assemblyName">Assembly named in the file</param>
        /// <param name="typeName">Type named in the file</param>
        /// <returns>The allowed type</returns>
        public override Type BindToType(string assemblyName, string typeName)
        {
            foreach (Type type in allowedTypes)
            {
                // Only the full type name is compared. The assembly named in the file is ignored,
                // so a matching name always maps to the listed type.
                if (type.FullName == typeName)
                {
                    return type;
                }
            }
            // Any other type stops the read before an object of it is made.
            throw new SerializationException(typeName + " is not a custom property type");
        }
    }
}
