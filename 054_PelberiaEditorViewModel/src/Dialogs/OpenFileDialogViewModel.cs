/*
 * Open-file dialog settings and result: whether several files may be picked (single file by
 * default) and the array of files the user chose.
 */
using System.IO;
using Pelberia.Editor.ViewModel.Brokers;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public class OpenFileDialogViewModel : FileDialogViewModel
    {
        public FileInfo[] SelectedFiles { get; set; }
        public bool AllowMultiple { get; set; }

        public OpenFileDialogViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker) : base(infrastructureBroker, appBroker)
        {
            IsModal = true;
            AllowMultiple = false;
        }
    }
}
