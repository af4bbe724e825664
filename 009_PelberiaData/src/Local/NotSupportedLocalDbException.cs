namespace Pelberia.Data.Local
{
    /// <summary>
    /// Derives from Exception, not LocalDbException, so Offline.Handle returns it without blocking
    /// later calls.
    /// </summary>
    public class NotSupportedLocalDbException : Exception
    {
        public NotSupportedLocalDbException(string message, Exception innerException = null) : base(message, innerException) { }
    }
}
