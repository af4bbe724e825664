/*
 * Export error type whose only constructor takes a message and the exception that caused it.
 */
namespace Pelberia.Editor.Infrastructure.Services.Content.Export;

public class ExportException : Exception
{
    public ExportException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
