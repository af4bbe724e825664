/*
 * Base for local database failures; Offline.Handle latches any of them as unrecoverable.
 */
namespace Pelberia.Data.Local
{
    public class LocalDbException : Exception
    {
        public LocalDbException(string message, Exception innerException = null) : base(message, innerException) { }
    }
}
