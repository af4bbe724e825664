/*
 * Creates a login dialog for an identity server dialog view model.
 */
using Pelberia.Client.Security;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface ILoginDialogFactory
    {
        ILoginDialog Create(IdentityServerDialogViewModelBase dialog);
    }
}
