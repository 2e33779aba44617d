/*
 * Empty exception type thrown when an import produces nothing.
 */
using System;

namespace WelraDex
{
    public class NothingGeneratedException : Exception
    {
        public NothingGeneratedException()
        {
        }
    }
}
