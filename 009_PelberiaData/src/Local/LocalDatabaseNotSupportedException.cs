/*
 * An exception type whose constructor passes its message and optional inner exception straight to
 * Exception.
 */
using System;

namespace Pelberia.Data.Local
{
    public class LocalDatabaseNotSupportedException : Exception
    {
        public LocalDatabaseNotSupportedException(string message, Exception? innerException = null) : base(message, innerException)
        {
        }
    }
}
