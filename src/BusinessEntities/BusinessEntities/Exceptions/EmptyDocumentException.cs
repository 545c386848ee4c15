using System;

namespace PrireNor.PM.BusinessEntities.Exceptions
{
    /// <summary>
    /// A package holds no pools
    /// </summary>
    public class EmptyDocumentException : Exception
    {
    }
}
