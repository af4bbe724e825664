/*
 * Turns failed HTTP responses into an HttpRequestException that carries the status code and the
 * body text in its Data, and reads that code back later. EnsureSuccess does not throw on 400 Bad
 * Request, so callers must check those responses themselves. GetHttpStatusCode expects an
 * exception built by EnsureSuccess.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Transport
{
    public static class HttpResponseMessageExtensions
    {
        /// <summary>
        /// These status codes are let through by EnsureSuccess even though they do not count as
        /// success.
        /// </summary>
        private static HttpStatusCode[] excludedCodes = { HttpStatusCode.BadRequest };
    
        public static async Task EnsureSuccess(this HttpResponseMessage target)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            if (!target.IsSuccessStatusCode && !Array.Exists(excludedCodes, code => code == target.StatusCode))
            {
                // The response content is disposed after its body has been read, including when
                // the exception leaves this block.
                using (target.Content)
                {
                    var code = target.StatusCode;
                    var error = await target.Content?.ReadAsStringAsync();
                    // For example, a 404 gives "Not Found (code 404):", then a blank line, then
                    // the response body.
                    var ex = new HttpRequestException($"{target.ReasonPhrase} (code {(int)code}):{Environment.NewLine}{Environment.NewLine}{error}")
                    {
                        Data = { ["StatusCode"] = code, ["Error"] = error },
                    };

                    throw ex;
                }
            }
        }

        /// <summary>
        /// Extension method that encapsulates access to response HttpStatusCode inside the exception's Data collection.
        /// </summary>
        /// <param name="ex">Exception to get the status code from</param>
        /// <returns>Status code from the HTTP response</returns>
        public static HttpStatusCode GetHttpStatusCode(this HttpRequestException ex)
        {
            // The key must be present. A missing entry yields null, and unboxing null into the
            // enum throws.
            return (HttpStatusCode)ex.Data["StatusCode"];
        }
    }
}
