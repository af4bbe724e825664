/*
 * Exception type for the Data namespace, offering the usual empty, message-only and
 * message-with-inner-exception constructors.
 */
using System;

namespace Pelberia.Baseball.Data;

public class SynergyDataException : Exception
{
    public SynergyDataException() { }
    public SynergyDataException(String message) : base(message) { }
    public SynergyDataException(String message, Exception inner) : base(message, inner) { }
}
