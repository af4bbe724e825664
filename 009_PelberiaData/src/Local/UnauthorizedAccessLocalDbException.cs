namespace Pelberia.Data.Local
{
    /// <summary>
    /// A LocalDbException subtype; Offline.Handle latches it as unrecoverable and rethrows it.
    /// </summary>
    public class UnauthorizedAccessLocalDbException : LocalDbException
    {
        public UnauthorizedAccessLocalDbException(string message, Exception innerException) : base(message, innerException) { }
    }
}
