using System;

namespace WelraDex
{
    /// <summary>
    /// Stops an import that failed. Thrown without a message when the user has already been told why.
    /// </summary>
    public class ImportErrorException : Exception
    {
        /// <summary>
        /// Whether the exception was given a message to show.
        /// </summary>
        public bool HasMessage { get; }

        public ImportErrorException() { }
        public ImportErrorException(string message) : base(message) { HasMessage = true; }
    }
}
