/*
 * Shows the platform save-file picker for a SaveFileDialogViewModel with its suggested name,
 * default extension, filter choices and start folder. The picked location is stored as a FileInfo
 * and the dialog accepted; otherwise the value is cleared and the dialog closed.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Services
{
    internal class SaveFileDialogPresenter : CustomDialogPresenter<SaveFileDialogViewModel>
    {
        public SaveFileDialogPresenter(SaveFileDialogViewModel viewModel)
            : base(viewModel)
        {
        }

        protected override async Task ShowDialogAsync()
        {
            var storageProvider = GetStorageProvider();
            var options = new FilePickerSaveOptions()
            {
                SuggestedFileName = ViewModel.DefaultFileName,
                DefaultExtension = ViewModel.DefaultExtension,
                FileTypeChoices = DialogHelper.ParseFilters(ViewModel.Filters),
            };

            // This follows the same start-folder rule as the open picker: the path must not be
            // blank and IOHelper.EnsureDirectoryExists must return true.
            if (!string.IsNullOrWhiteSpace(ViewModel.InitialDirectory) &&
                IOHelper.EnsureDirectoryExists(ViewModel.InitialDirectory))
            {
                options.SuggestedStartLocation = await storageProvider.TryGetFolderFromPathAsync(ViewModel.InitialDirectory);
            }

            var path = await storageProvider.SaveFilePickerAsync(options);
            // A null result means no file was chosen, as when the picker is cancelled. The
            // FileInfo only describes the path, and the file need not exist yet.
            if (path != null)
            {
                ViewModel.SelectedFile = new FileInfo(path.Path.LocalPath);
                ViewModel.Accept();
            }
            else
            {
                ViewModel.SelectedFile = null;
                ViewModel.Close();
            }
        }
    }
}
