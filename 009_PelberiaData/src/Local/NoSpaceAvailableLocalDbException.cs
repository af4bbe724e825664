namespace Pelberia.Data.Local
{
    /// <summary>
    /// A LocalDbException subtype; Offline.Handle latches it as unrecoverable and rethrows it.
    /// </summary>
    public class NoSpaceAvailableLocalDbException : LocalDbException
    {
        public NoSpaceAvailableLocalDbException(string message, Exception innerException) : base(message, innerException) { }
    }
}
