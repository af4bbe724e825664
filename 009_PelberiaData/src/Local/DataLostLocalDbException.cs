/*
 * A LocalDbException subtype, so Offline.Handle treats it as a blocking failure.
 */
namespace Pelberia.Data.Local
{
public class DataLostLocalDbException : LocalDbException
{
public DataLostLocalDbException(string message, Exception innerException) : base(message, innerException) { }
}
}
