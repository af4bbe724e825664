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

        public override string ToString()
        {
            return $"{ErrorStatus} ({StatusCode}): {ErrorText}";
        }
    }
}
