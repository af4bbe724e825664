/*
 * Reads the response body of a Refit ApiException as ProblemDetails, and returns null when there
 * is no body or it cannot be parsed.
 */
using Refit;
using System;
using System.Threading.Tasks;

namespace Pelberia.VideoExpress.Services.Extensions
{
    public static class ApiExceptionExtensions
    {
        public static async Task<ProblemDetails> TryGetProblemDetails(this ApiException apiException)
        {
            if (!apiException.HasContent)
            {
                return null;
            }

            try
            {
                // Any parse failure is caught below, so callers only need to check for null.
                return await apiException.GetContentAsAsync<ProblemDetails>();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
