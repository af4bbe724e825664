/*
 * Classifies failures as cancellation, timeout, lost connection or rejected authorization by
 * searching an exception's inner-exception tree and, for some checks, its message text. The tree
 * walk yields one level of children at a time and recurses depth first. The predicates build on
 * one another, and timeout is tested before cancellation, so an exception that counts as a timeout
 * is never also reported as a graceful cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Pelberia.Baseball.Data.Offline;

namespace System
{
    public static class ExceptionExtensions
    {
        public static IEnumerable<Exception> GetTopLevelInnerExceptions(this Exception ex)
        {
            if (ex == null)
                yield break;

            // An AggregateException yields every wrapped exception; any other exception yields at
            // most its single InnerException; the root itself is not yielded.
            if (ex is AggregateException aggrEx)
                foreach (var innerException in aggrEx.InnerExceptions)
                    yield return innerException;

            else if (ex.InnerException != null)
                yield return ex.InnerException;
        }

        public static TException FindInnerException<TException>(this Exception root, Func<TException, bool> condition = null)
            where TException : Exception
        {
            if (root == null)
                return null;

            // With no condition, any exception of the requested type matches.
            condition ??= _ => true;

            var exceptions = root.GetTopLevelInnerExceptions();

            // Depth first: each child is tested, then its own subtree is searched, before the next
            // sibling. For example, an AggregateException of [A wrapping a TimeoutException, a
            // second TimeoutException] returns the one inside A.
            foreach (var innerException in exceptions)
            {
                if (innerException is TException exception && condition(exception))
                    return exception;

                // The recursive call passes condition on, so a deeper candidate that fails it
                // does not end that branch.
                exception = innerException.FindInnerException(condition);

                if (exception != null && condition(exception))
                    return exception;
            }

            return null;
        }

        public static TException FindException<TException>(this Exception exception, Func<TException, bool> condition = null)
            where TException : Exception
        {
            // Unlike FindInnerException, this tests the exception itself first; a null exception
            // falls through to FindInnerException, which returns null.
            if (exception is TException typedException && (condition == null || condition(typedException)))
                return typedException;

            return exception.FindInnerException(condition);
        }

        public static Exception FindException(this Exception exception, Func<Exception, bool> condition) => exception.FindException<Exception>(condition);

        public static bool IsGracefulCancel(this Exception exception, CancellationToken cancellation = default)
        {
            // A requested cancellation counts as graceful whatever the exception is.
            if (cancellation.IsCancellationRequested)
                return true;
            
            // A timeout is never graceful, even if the tree also holds a cancelled
            // OperationCanceledException.
            if (exception.IsTimeout(cancellation))
                return false;

            // Counts only an OperationCanceledException whose own token was cancelled; one raised
            // with an uncancelled token does not.
            return exception.FindException<OperationCanceledException>(ex => ex.CancellationToken.IsCancellationRequested) != null;
        }

        /// <summary>
        /// True when the token is not cancelled, the top-level Message contains one of the 504
        /// phrases or the tree holds a TimeoutException, and the tree holds no
        /// DataOperationCancelledException; inner messages are not read.
        /// </summary>
        public static bool IsTimeout(this Exception exception, CancellationToken cancellation = default) =>
            exception != null && !cancellation.IsCancellationRequested && (exception.Message.Contains("Timeout (code 504)", StringComparison.InvariantCultureIgnoreCase) ||
            exception.Message.Contains("Time-out (code 504)", StringComparison.InvariantCultureIgnoreCase) ||
            exception.FindException<TimeoutException>() != null) &&
            exception.FindException<DataOperationCancelledException>() == null;

        public static bool IsConnectionFailed(this Exception exception, CancellationToken cancellation = default)
        {
            // Timeouts count as connection failures and graceful cancels do not.
            if (exception.IsTimeout(cancellation))
                return true;

            if (exception.IsGracefulCancel(cancellation))
                return false;

            // Finds an HttpRequestException anywhere in the tree, then searches its InnerException
            // and that exception's tree for a web, IO, socket, web-socket or disposed-object
            // error; an HttpRequestException with no inner exception gives false.
            return exception.FindException<HttpRequestException>()?
                .InnerException?
                .FindException(ex => ex is System.Net.WebException ||
                    ex is System.IO.IOException ||
                    ex is System.Net.Sockets.SocketException ||
                    ex is System.Net.WebSockets.WebSocketException ||
                    ex is ObjectDisposedException) != null;
        }

        public static bool IsUnauthorized(this Exception ex)
        {
            // Only a top-level HttpRequestException is examined; a wrapped one returns false.
            if (ex is not HttpRequestException httpRequestException)
                return false;

            // Matches message text: any occurrence of 401 (ordinal, case-sensitive),
            // "Unauthorized" in any case, or the status-code 403 phrase.
            return httpRequestException.Message.Contains("401") ||
                httpRequestException.Message.Contains("Unauthorized", StringComparison.InvariantCultureIgnoreCase) ||
                httpRequestException.Message.Contains("failed with status code '403'", StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
