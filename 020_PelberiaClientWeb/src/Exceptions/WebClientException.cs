/*
 * Carries a failure from the web client as an AggregateException that also exposes the
 * ServerError, which is set once when the exception is built.
 */
using System;

namespace Pelberia.Client.Web.Exceptions
{
    public class WebClientException : AggregateException
    {
        public ServerError ServerError { get; private set; }

        public WebClientException(ServerError error, string message, Exception innerException)
            : base(message, new[] { innerException })
        {
            ServerError = error;
        }
    }
}
