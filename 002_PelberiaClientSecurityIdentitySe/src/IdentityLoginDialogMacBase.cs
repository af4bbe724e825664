/*
 * Shared base for the native-window login dialogs, such as the WKWebView variant.
 */
namespace Pelberia.Security.IdentityServer.Mac
{
    public class IdentityLoginDialogMacBase : IdentityLoginDialogMacBaseNsWnd
    {
    }
}
