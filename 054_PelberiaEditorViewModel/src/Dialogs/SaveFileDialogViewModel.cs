/*
 * Save-file dialog input and result: a suggested file name and extension, and the chosen file,
 * which is nullable.
 */
using System.IO;
using Pelberia.Editor.ViewModel.Brokers;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public class SaveFileDialogViewModel : FileDialogViewModel
    {
        public string? DefaultFileName { get; set; }
        public string? DefaultExtension { get; set; }
        public FileInfo? SelectedFile { get; set; }

        public SaveFileDialogViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker) : base(infrastructureBroker, appBroker)
        {
            IsModal = true;
        }
    }
}
