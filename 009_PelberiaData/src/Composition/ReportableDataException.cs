/*
 * Exception type built from a message and an optional inner exception, nothing more.
 */
using System;

namespace Pelberia.Data.Composition;

public class ReportableDataException : SystemException
{
    public ReportableDataException(string message, Exception? innerException = null)
        : base(message, innerException)
    {
    }
}
