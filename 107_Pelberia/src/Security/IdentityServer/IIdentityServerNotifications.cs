/*
 * Provides the message texts shown to the user for login outcomes, and builds the HTML page around
 * a message, marked as an error or not.
 */
namespace Pelberia.Security.IdentityServer;

public interface IIdentityServerNotifications
{
    string InvalidResponse { get; }

    string AccessDenied { get; }

    string InvalidStateInResponse { get; }

    string FailedToGetAccessToken { get; }

    string ReturnToApp { get; }

    string LogoutMessage { get; }

    string BuildHtml(bool isError, string message);
}
