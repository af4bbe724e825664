/*
 * Turns failures into Result and Error values: an Error becomes a failed Result, and an Exception
 * becomes an Error whose StackTrace holds a text dump of the exception and its nested inner
 * exceptions.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;
using Pelberia.Vid.Sdk.Model.Common;

namespace Pelberia.Vid.Sdk.Service.Common
{
    public static class Extensions
    {
        /// <summary>
        /// Sets Success to false when an Error is attached and returns the same instance; a null
        /// input comes back as null.
        /// </summary>
        public static Result FailOnError(this Result x)
        {
            if (x?.Error != null) x!.Success = false;
            return x!;
        }

        public static Result ToResult(this Error error, int? exitCode = null)
        {
            var result = new Result { Success = false, Error = error };
            if (exitCode != null) { result.ExitCode = exitCode.Value; }
            return result;
        }

        public static Error ToError(this Exception x, ErrorType type = ErrorType.Exception)
        {
            return new Error { Message = x.Message, StackTrace = x.FullDetails(), Type = type };
        }

        /// <summary>
        /// Deepest level that is still printed: an exception at depth 5 is written, but its inner
        /// exceptions are not.
        /// </summary>
        private static int MaxDepth = 5;

        /// <summary>
        /// Each level writes its message and then its stack trace under the same prefix, and then
        /// recurses one level deeper.
        /// </summary>
        internal static string FullDetails(this Exception e, string? newline = null, int depth = 0)
        {
            if (e == null)
                return "";

            newline = newline ?? Environment.NewLine;

            // The prefix is the depth as two digits plus depth+1 spaces: depth 0 gives "00 ", and
            // depth 2 gives "02" followed by three spaces. Every stack trace line is indented with
            // it too.
            var padding = depth.ToString().PadLeft(2, '0').PadRight(2 + depth + 1, ' ');

            var str = padding + e.Message + newline +
                      (padding + e.StackTrace?.Replace(Environment.NewLine, newline + padding) + newline);

            if (depth < MaxDepth)
            {
                if (e.InnerException != null && !(e is AggregateException)) str += FullDetails(e.InnerException, newline, depth + 1);
                // An aggregate exception is walked through its InnerExceptions only, so its
                // first inner exception appears once.
                if (e is AggregateException aggregateException)
                    foreach (var ie in aggregateException.InnerExceptions)
                        str += FullDetails(ie, newline, depth + 1);
            }

            return str;
        }
    }
}
