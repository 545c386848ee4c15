using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using PrireNor.PM.BusinessEntities.Interfaces;

namespace PrireNor.PM.CustomProperties
{
    /// <summary>
    /// The project's custom property definitions and their values
    /// </summary>
    public class CustomPropertyManager : ICustomPropertyManager
    {
        /// <summary>
        /// The custom property definitions
        /// </summary>
        public List<CustomProperty> Definitions { get; set; } = new List<CustomProperty>();

        /// <summary>
        /// Element identifier to its list of custom property values
        /// </summary>
        public Hashtable ElementCustomProperties { get; set; } = new Hashtable();

        /// <summary>
        /// Writes the definitions to a file
        /// </summary>
        /// <param name="fileName">File to write</param>
        public void export(string fileName)
        {
            // No binder is used to write. Import reads the file back through CustomPropertyBinder,
            // so anything written here must be of a type that binder lists.
            IFormatter formatter = new BinaryFormatter();
            // File.Create replaces an existing file of the same name.
            using (Stream stream = File.Create(fileName))
            {
                formatter.Serialize(stream, Definitions);
            }
        }

        /// <summary>
        /// Reads the definitions from a file
        /// </summary>
        /// <param name="fileName">File to read</param>
        public void import(string fileName)
        {
            // The binder limits what the file may hold. Any other type throws
            // SerializationException, as the tests expect.
            IFormatter formatter = new BinaryFormatter { Binder = new CustomPropertyBinder() };
            using (Stream stream = File.OpenRead(fileName))
            {
                // The definitions are replaced as a whole. If the read or the cast throws, the
                // assignment never runs and the old definitions stay.
                Definitions = (List<CustomProperty>)formatter.Deserialize(stream);
            }
        }

        /// <summary>
        /// Gets a custom property definition
        /// </summary>
        /// <param name="id">Definition identifier</param>
        /// <returns>The definition, or null</returns>
        public CustomProperty getCustomProperty(Guid id)
        {
            // Null when no definition has this identifier. If identifiers repeat, the first match
            // wins.
            return Definitions.Find(property => property.Id == id);
        }
    }
}
