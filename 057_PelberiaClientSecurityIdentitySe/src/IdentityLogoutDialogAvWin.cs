/*
 * Shrinks the login window to a single transparent, borderless pixel kept off the taskbar and
 * hides its root content. The base constructors have already loaded and wired the controls by
 * then.
 */
using Avalonia.Controls;

namespace Pelberia.Client.Security.IdentityServer.View
{
    public class IdentityLogoutDialogAvWin : IdentityLoginDialogAvWin
    {
        public IdentityLogoutDialogAvWin()
        {
            Width = 1;
            Height = 1;
            Opacity = 0;
            ShowInTaskbar = false;
            CanResize = false;
            SystemDecorations = SystemDecorations.None;
            Background = null;
            RootContent.IsVisible = false;
        }
    }
}
