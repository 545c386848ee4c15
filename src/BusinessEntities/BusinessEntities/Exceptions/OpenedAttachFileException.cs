using System;

namespace PrireNor.PM.BusinessEntities.Exceptions
{
    /// <summary>
    /// An attached file cannot be read to save it
    /// </summary>
    public class OpenedAttachFileException : Exception
    {
    }
}
