/*
 * An exception type that passes a message and an optional inner exception to its base.
 */
using System;

namespace Pelberia.Editor.Services.Content.Export
{
    public class DataCorruptionException : Exception
    {
        public DataCorruptionException(string msg, Exception ex = null)
            : base(msg, ex)
        {
        }
    }
}
