/*
 * Exception type with only default and message constructors.
 */
using System;

namespace WelraDex
{
    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }
}
