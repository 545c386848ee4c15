using System;

namespace PrireNor.PM.BPMN
{
    /// <summary>
    /// Identity of a BPMN element
    /// </summary>
    public class Object
    {
        /// <summary>
        /// Creates a new identity
        /// </summary>
        public Object()
            : this(Guid.NewGuid())
        {
        }

        /// <summary>
        /// Creates the identity with the given identifier
        /// </summary>
        /// <param name="id">Identifier</param>
        public Object(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; set; }

        public override string ToString()
        {
            return Id.ToString();
        }

        public override bool Equals(object obj)
        {
            Object other = obj as Object;
            return other != null && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
