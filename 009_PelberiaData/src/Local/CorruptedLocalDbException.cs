/*
 * A LocalDbException subtype, so Offline.Handle treats it as a blocking failure.
 */
namespace Pelberia.Data.Local
{
    public class CorruptedLocalDbException : LocalDbException
    {
        public CorruptedLocalDbException(string message, Exception innerException) : base(message, innerException) { }
    }
}
