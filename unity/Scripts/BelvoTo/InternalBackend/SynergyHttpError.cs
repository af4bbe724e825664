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

        /// <summary>An error of the app's own kinds; reported in the log when it is one to report.</summary>
        public SynergyHttpError(SynergyErrorStatus errorStatus, string errorText, bool throwError = false)
        {
            ErrorStatus = errorStatus;
            ErrorText = errorText;
            StatusCode = (long)errorStatus;
            Report(throwError);
        }

        /// <summary>A request that came back with an HTTP status other than success.</summary>
        public SynergyHttpError(System.Net.HttpStatusCode statusCode, string errorText, bool throwError = false)
        {
            StatusCode = (long)statusCode;
            ErrorStatus = System.Enum.IsDefined(typeof(SynergyErrorStatus), (int)statusCode) ? (SynergyErrorStatus)(int)statusCode : SynergyErrorStatus.Error;
            ErrorText = errorText;
            Report(throwError);
        }

        private void Report(bool report)
        {
            if (report)
            {
                UnityEngine.Debug.LogError("[SynergyHttpError] " + this);
            }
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
