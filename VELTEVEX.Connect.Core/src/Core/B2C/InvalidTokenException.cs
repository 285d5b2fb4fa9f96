using System;

namespace VELTEVEX.Connect.Core.B2C
{
    /// <summary>
    /// A cached sign-in token that the backend no longer accepts.
    /// </summary>
    public class InvalidTokenException : Exception
    {
        public InvalidTokenException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
