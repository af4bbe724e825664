/*
 * Supplies default user-facing messages for identity-server redirects, read from resources, with
 * ReturnToApp left for subclasses to provide. BuildHtml wraps a message in a centered heading page
 * that the listener sends back to the browser, in red for errors and black otherwise.
 */
namespace Pelberia.Security.IdentityServer
{
    public abstract class DefaultIdentityServerNotifications : IIdentityServerNotifications
    {
        public abstract string ReturnToApp { get; }

        public virtual string InvalidResponse
        {
            get { return Resources.InvalidResponse; }
        }

        public virtual string AccessDenied
        {
            get { return Resources.AccessDenied; }
        }

        public virtual string InvalidStateInResponse
        {
            get { return Resources.InvalidStateInResponse; }
        }

        public virtual string FailedToGetAccessToken
        {
            // The failed-token message comes from the InvalidAccessToken resource.
            get { return Resources.InvalidAccessToken; }
        }

        public virtual string LogoutMessage
        {
            get { return Resources.LogoutMessage; }
        }

        public virtual string BuildHtml(bool isError, string message)
        {
            var color = isError ? "red" : "black";

            return "<html><head></head><body><h1 style=\"text-align: center; margin: 200px; color: " + color + ";\">" + message + "</h1></body></html>";
        }
    }
}
