using System;

namespace RecibosLink.Exceptions
{
    /// <summary>The certificate's key could not be taken from the certificate store (token schema).</summary>
    public class PersonalTokenException : Exception
    {
        public PersonalTokenException(string message) : base(message)
        {
        }
    }
}
