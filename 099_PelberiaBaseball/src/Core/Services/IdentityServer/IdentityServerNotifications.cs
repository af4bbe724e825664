/*
 * Supplies the texts shown to the user during identity server sign-in and logout, mostly from
 * resource strings. The return-to-app text depends on the static IsBaseball flag that SetSport
 * assigns. BuildHtml wraps a message in a minimal page for the browser.
 */
using Pelberia.Baseball.Resources.Core;
using Pelberia.Security.IdentityServer;

namespace Pelberia.Baseball.Core.Services.IdentityServer;

public class IdentityServerNotifications : IIdentityServerNotifications
{
    public static bool IsBaseball { get; set; }

    public string InvalidResponse => Errors.InvalidResponse;

    public string AccessDenied => Errors.AccessDenied;

    public string InvalidStateInResponse => Errors.InvalidStateInResponse;

    public string FailedToGetAccessToken => Errors.InvalidAccessToken;

    public string ReturnToApp => IsBaseball ? Master.ReturnToApp : Master.ReturnToSoftballApp;

    public string LogoutMessage => Master.LogoutMessage;

    public string BuildHtml(bool isError, string message)
    {
        // Errors are shown in red, and other messages in black, in a centered heading.
        string color = isError ? "red" : "black";

        return $"<html>" +
                "<head>" +
                "</head>" +
               $"<body><h1 style=\"text-align: center; margin: 200px; color: {color};\">{message}</h1></body>" +
               "</html>";
    }
}
