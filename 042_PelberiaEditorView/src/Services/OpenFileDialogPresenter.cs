/*
 * Shows the platform open-file picker for an OpenFileDialogViewModel, using its filters,
 * multi-select flag and start folder. Chosen files are written back and the dialog accepted; with
 * none chosen they are cleared and the dialog closed.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Services
{
    internal class OpenFileDialogPresenter : CustomDialogPresenter<OpenFileDialogViewModel>
    {
        public OpenFileDialogPresenter(OpenFileDialogViewModel viewModel) : base(viewModel) { }

        protected override async Task ShowDialogAsync()
        {
            var storageProvider = GetStorageProvider();

            var options = new FilePickerOpenOptions()
            {
                FileTypeFilter = DialogHelper.ParseFilters(ViewModel.Filters),
                AllowMultiple = ViewModel.AllowMultiple,
            };

            // The start folder is suggested only when it is not blank and
            // IOHelper.EnsureDirectoryExists returns true. TryGetFolderFromPathAsync can still
            // return null, which leaves the picker's default.
            if (!string.IsNullOrWhiteSpace(ViewModel.InitialDirectory) &&
                IOHelper.EnsureDirectoryExists(ViewModel.InitialDirectory))
            {
                options.SuggestedStartLocation = await storageProvider.TryGetFolderFromPathAsync(ViewModel.InitialDirectory);
            }

            var files = await storageProvider.OpenFilePickerAsync(options);

            // An empty result, as when the picker is cancelled, goes to the close branch.
            if (files.Any())
            {
                ViewModel.SelectedFiles = files
                    .Select(file => new FileInfo(file.Path.LocalPath))
                    .ToArray();
                ViewModel.Accept();
            }
            else
            {
                ViewModel.SelectedFiles = null;
                ViewModel.Close();
            }

        }
    }
}
