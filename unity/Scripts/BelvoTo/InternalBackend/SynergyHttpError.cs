using System.Net;
using BelvoTo.InternalBackend.Analytics;

namespace BelvoTo.InternalBackend
{
    /// <summary>
    /// A failed backend request: what failed and the HTTP status it came back with.
    /// </summary>
    public class SynergyHttpError
    {
        public SynergyErrorStatus ErrorStatus;
        public string ErrorText;
        public long StatusCode;

        public SynergyHttpError()
        {
        }

        public SynergyHttpError(SynergyErrorStatus errorStatus, string errorText)
        {
            ErrorStatus = errorStatus;
            ErrorText = errorText;
            StatusCode = (long)errorStatus;
        }

        /// <summary>
        /// An error for the HTTP status the server answered with; its status keeps the code.
        /// </summary>
        public SynergyHttpError(HttpStatusCode statusCode, string errorText)
        {
            ErrorStatus = (SynergyErrorStatus)(int)statusCode;
            ErrorText = errorText;
            StatusCode = (long)statusCode;
        }

        /// <summary>
        /// The text to show the user.
        /// </summary>
        public string UserMessage => string.IsNullOrEmpty(ErrorText) ? $"The server answered {StatusCode}." : ErrorText;

        public override string ToString()
        {
            return $"{ErrorStatus} ({StatusCode}): {ErrorText}";
        }
    }
}
