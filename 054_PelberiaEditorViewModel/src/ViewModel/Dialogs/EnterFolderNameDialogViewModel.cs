/*
 * A name-entry dialog for folders that reuses EnterNameDialogViewModel with the new-folder default
 * name and the StringNotEmptyValidation rule; only the title comes from the caller.
 */
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Resources;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs
{
    public class EnterFolderNameDialogViewModel : EnterNameDialogViewModel
    {
        public EnterFolderNameDialogViewModel(string title, InfrastructureBroker infrastructureBroker, AppBroker appBroker) :
                base(title, Strings.NewFolderDefaultName, null, StringNotEmptyValidation, infrastructureBroker, appBroker)
        {
        }
    }
}
