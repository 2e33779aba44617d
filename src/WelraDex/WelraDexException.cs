using System;

namespace WelraDex
{
    /// <summary>
    /// Stops a command with a message for the user.
    /// </summary>
    public class WelraDexException : Exception
    {
        public WelraDexException(string message) : base(message) { }
    }
}
