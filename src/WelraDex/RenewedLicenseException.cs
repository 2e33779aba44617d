/*
 * Exception type with only default and message constructors.
 */
using System;

namespace WelraDex
{
    public class RenewedLicenseException : Exception
    {
        public RenewedLicenseException() { }
        public RenewedLicenseException(string message) : base(message) { }
    }
}
