/*
 * A LocalDbException subtype; Offline.Handle latches it as an unrecoverable failure and rethrows.
 */
namespace Pelberia.Data.Local
{
    public class DatabaseAlreadyInUseException : LocalDbException
    {
        public DatabaseAlreadyInUseException(string message, Exception innerException) : base(message, innerException) { }
    }
}
