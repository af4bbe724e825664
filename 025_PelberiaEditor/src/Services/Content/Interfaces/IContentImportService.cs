/*
 * Loads an edit from a path synchronously and imports its media asynchronously.
 */
namespace Pelberia.Editor.Services.Content.Interfaces;

public interface IContentImportService
{
    void LoadEdit(string pathToEdit);
    Task ImportMedia(string pathToEdit);
}
