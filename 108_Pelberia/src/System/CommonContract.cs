/*
 * Guard helpers that throw when a condition fails: one throws a parameterless instance of any
 * exception type, and two throw ArgumentNullException with the parameter name.
 */
using System.Runtime.CompilerServices;

namespace System;

public static class CommonContract
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Requires<TException>(bool condition)
        where TException : Exception, new()
    {
        // The exception comes from its parameterless constructor, so it has no parameter name or
        // custom message.
        if (!condition)
            throw new TException();
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void RequiresArgumentNotNull(bool condition, string paramName)
    {
        if (!condition)
            throw new ArgumentNullException(paramName);
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void RequiresArgumentNotNull(string value, string paramName)
    {
        // Empty and whitespace-only strings are rejected too, and also reported as
        // ArgumentNullException.
        if (string.IsNullOrWhiteSpace(value))
        {
            throw new ArgumentNullException(paramName);
        }
    }
}
