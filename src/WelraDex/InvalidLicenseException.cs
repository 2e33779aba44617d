/*
 * Exception type with only default and message constructors.
 */
using System;

namespace WelraDex
{
    public class InvalidLicenseException : Exception
    {
        
        public InvalidLicenseException() {}
        public InvalidLicenseException(string message) : base(message) {}
    }
}
