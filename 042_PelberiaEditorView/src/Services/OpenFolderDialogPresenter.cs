/*
 * Shows the platform folder picker for an OpenFolderDialogViewModel, starting in its current
 * SelectedFolder when that passes the checks. The chosen folder's local path is written back and
 * the dialog accepted; an empty result clears SelectedFolder and closes.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Services
{
    internal class OpenFolderDialogPresenter : CustomDialogPresenter<OpenFolderDialogViewModel>
    {
        public OpenFolderDialogPresenter(OpenFolderDialogViewModel viewModel)
            : base(viewModel)
        {
        }

        protected override async Task ShowDialogAsync()
        {
            var storageProvider = GetStorageProvider();

            var options = new FolderPickerOpenOptions();
            if (!string.IsNullOrWhiteSpace(ViewModel.SelectedFolder) &&
                IOHelper.EnsureDirectoryExists(ViewModel.SelectedFolder))
            {
                options.SuggestedStartLocation = await storageProvider.TryGetFolderFromPathAsync(ViewModel.SelectedFolder);
            }

            var files = await storageProvider.OpenFolderPickerAsync(options);

            if (files.Any())
            {
                // Only the first returned folder is used, as a local file system path;
                // AllowMultiple stays at its default of false.
                ViewModel.SelectedFolder = files[0].Path.LocalPath;
                ViewModel.Accept();
            }
            else
            {
                ViewModel.SelectedFolder = null;
                ViewModel.Close();
            }
        }
    }
}
