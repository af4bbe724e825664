/*
 * Carries a web request's success flag, raw response text and error. WebError renders its error
 * type followed by the exception's full details from ExceptionExtensions.FullDetails.
 */
using System;
using Pelberia.VideoExpress.Model.Extensions;

namespace Pelberia.Session.WebResult
{
    public class WebRequestResult
    {
        public bool Success { get; set; }
        public string Response { get; set; }
        public WebError Error { get; set; }
    }

    public class WebError
    {
        public PelberiaWebErrorType ErrorType { get; set; }
        public Exception Exception { get; set; }

        public override string ToString()
        {
            return $"{ErrorType}: {Pelberia.VideoExpress.Model.Extensions.ExceptionExtensions.FullDetails(Exception, null, 0)}";
        }
    }
}
