using System;

namespace PrireNor.PM.BusinessEntities.Exceptions
{
    /// <summary>
    /// A package cannot be mapped to a diagram
    /// </summary>
    public class CannotLoadPackageException : Exception
    {
    }
}
