/*
 * Shows a file dialog built from a name, a default extension, a title and name/extension filter
 * pairs, with a PDF shortcut. Both calls return a string asynchronously.
 */
using System.Threading.Tasks;

namespace TelvaRia.Core.ViewModels.Printing;

public interface IAppFileDialogService
{
    Task<string> ShowFileDialog(
        string fileName,
        string defaultExtension,
        string title,
        (string extensionName, string extension)[] filters);

    Task<string> ShowPdfFileDialog(string fileName, string title);
}
