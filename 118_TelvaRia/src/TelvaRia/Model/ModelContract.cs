/*
 * Guard helpers that throw when a precondition is false. AggressiveInlining asks the JIT to inline
 * these small checks.
 */
using System;
using System.Runtime.CompilerServices;

namespace TelvaRia.Model
{
    public static class ModelContract
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Requires<TException>(bool condition)
            where TException : Exception, new()
        {
            // The exception is built with its parameterless constructor, so it carries no message
            // or parameter name.
            if (!condition)
            {
                throw new TException();
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void RequiresArgumentNotNull(bool condition, string paramName)
        {
            if (!condition)
            {
                throw new ArgumentNullException(paramName);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void RequiresArgumentNotNull(string value, string paramName)
        {
            // An empty string is rejected like null and still reported as ArgumentNullException;
            // whitespace passes.
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException(paramName);
            }
        }
    }
}
