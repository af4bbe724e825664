using System;
using System.Diagnostics.CodeAnalysis;

namespace Pelberia
{
    /// <summary>
    /// The exception that is thrown when a value is not supported.
    /// </summary>
    /// <typeparam name="T"> Type of value that is not supported. </typeparam>
    public sealed class NotSupportedException<T> : NotSupportedException
    {
        /// <summary>
        /// A null value leaves both placeholders empty in the message.
        /// </summary>
        public NotSupportedException(T value)
            : base(string.Format("{0} '{1}' is not supported.", value?.GetType().Name, value))
        {}
    }
}
