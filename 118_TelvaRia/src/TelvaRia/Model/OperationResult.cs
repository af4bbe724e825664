/*
 * Reports whether an operation succeeded, with an optional error message and exception; the
 * generic subclass adds a Result value.
 */
using System;

namespace TelvaRia.Model
{
    public class OperationResult
    {
        /// <summary>
        /// Always sets Success to false.
        /// </summary>
        public OperationResult(string errorMessage, Exception exception) : this(false)
        {
            ErrorMessage = errorMessage;
            Exception = exception;
        }

        public OperationResult(bool success)
        {
            Success = success;
        }

        public bool Success { get; }

        public string ErrorMessage { get; }

        public Exception Exception { get; }
    }

    public class OperationResult<TResult> : OperationResult
    {
        /// <summary>
        /// Pairs a failure with whatever result is available.
        /// </summary>
        public OperationResult(TResult result, string errorMessage, Exception exception)
            : base(errorMessage, exception)
        {
            Result = result;
        }

        public OperationResult(TResult result) : base(true)
        {
            Result = result;
        }

        /// <summary>
        /// The caller picks the flag, so a failure may carry a result with no message.
        /// </summary>
        public OperationResult(bool success, TResult result) : base(success)
        {
            Result = result;
        }

        public TResult Result { get; }
    }
}
