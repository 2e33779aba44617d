/*
 * Carries no data; LicensedCommand.Execute turns it into Result.Cancelled.
 */
using System;

namespace WelraDex
{
    public class ImportCancelledException : Exception { public ImportCancelledException() {} }
}
