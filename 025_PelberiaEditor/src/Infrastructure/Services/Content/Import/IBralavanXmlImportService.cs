/*
 * Imports an XML file at a path into an edit and returns a boolean result asynchronously.
 */
using Pelberia.Data;

namespace Pelberia.Editor.Infrastructure.Services.Content.Import;

public interface IBralavanXmlImportService
{
    Task<bool> ImportXml(CustomerEditState edit, string pathToFile);
}
