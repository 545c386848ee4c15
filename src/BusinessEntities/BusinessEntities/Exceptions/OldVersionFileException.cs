using System;

namespace PrireNor.PM.BusinessEntities.Exceptions
{
    /// <summary>
    /// The file was written by a newer version
    /// </summary>
    public class OldVersionFileException : Exception
    {
    }
}
