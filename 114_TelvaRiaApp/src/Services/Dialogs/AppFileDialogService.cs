/*
 * Packs save-dialog options into a FileDialogArgs and sends them through a ReactiveUI interaction,
 * then awaits the path that the registered view handler sets as output. The PDF method is a preset
 * with a single pdf filter and default extension. With no handler registered, Handle throws
 * instead of returning.
 */
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using TelvaRia.Core.ViewModels.Printing;

namespace TelvaRia.App.Services.Dialogs
{
    public class AppFileDialogService : IAppFileDialogServiceInternal, IAppFileDialogService
    {
        public async Task<string> ShowFileDialog(
            string fileName,
            string defaultExtension,
            string title,
            (string extensionName, string extension)[] filters)
        {
            var fileDialogArgs = new FileDialogArgs
            {
                FileName = fileName,
                DefaultExtension = defaultExtension,
                Title = title,
                Filters = filters
            };

            return await OpenDialog.Handle(fileDialogArgs);
        }

        public Task<string> ShowPdfFileDialog(string fileName, string title)
        {
            (string extensionName, string extension)[] filters = [("Pdf", "pdf")];

            return ShowFileDialog(fileName, "pdf", title, filters);
        }

        public Interaction<FileDialogArgs, string> OpenDialog { get; } = new();
    }
}
