/*
 * Base view model for native, modal file dialogs, adding the filter strings and starting directory
 * that the open and save dialog view models build on.
 */
using System.Collections.Generic;
using Pelberia.Editor.ViewModel.Brokers;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public class FileDialogViewModel : DialogViewModel
    {
        public IEnumerable<string?> Filters { get; set; }   
        public string? InitialDirectory { get; set; }

        public FileDialogViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker) : base(infrastructureBroker, appBroker)
        {
            IsModal = true;
            IsNative = true;
        }
    }
}
