/*
 * An exception type that carries only a message, for HLS context failures.
 */
using System;

namespace Pelberia.Vid.Vmp4Net.Core.Exceptions
{
    public class HlsContextException : Exception
    {
        public HlsContextException(string message) : base(message)
        {
        }
    }
}
