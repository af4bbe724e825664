/*
 * Offline.Handle raises this when a disposed object reports FileClosed, blocking later calls.
 */
namespace Pelberia.Data.Local
{
    public class IOErrorLocalDbException : LocalDbException
    {
        public IOErrorLocalDbException(string message, Exception innerException) : base(message, innerException) { }
    }
}
