using System;

namespace MelvaBex.Bcl.Core.Exceptions
{
    /// <summary>
    /// Base of the library's exceptions; IsLogged keeps an exception from being logged twice.
    /// </summary>
    public class MelvaBexBaseException : Exception
    {
        public MelvaBexBaseException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }

        public bool IsLogged { get; set; }
    }
}
