/*
 * Chooses the dialog view for an identity server view model: login and logout models get their
 * matching dialogs, and any other model type throws NotSupportedException.
 */
using System;
using Pelberia.Client.Security;
using Pelberia.Client.Security.IdentityServer.View;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.Avalonia.Mac.Services;

public class LoginDialogFactory : ILoginDialogFactory
{
    public ILoginDialog Create(IdentityServerDialogViewModelBase dialog)
    {
        return dialog switch
        {
            IdentityServerLoginDialogViewModel => new IdentityLoginDialog(),
            IdentityServerLogoutDialogViewModel => new IdentityLogoutDialog(),
            _ => throw new NotSupportedException($"Unsupported Identity Server dialog {dialog.GetType()}.")
        };
    }
}
