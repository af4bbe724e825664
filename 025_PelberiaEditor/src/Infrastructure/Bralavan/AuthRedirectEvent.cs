/*
 * Carries a redirect URL as the payload of a pub/sub event, which the external browser subscribes
 * to so that a pending login or logout can complete.
 */
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.Infrastructure.Bralavan;

public class AuthRedirectEvent : PubSubEvent<AuthRedirectEventArgs>
{
}

public class AuthRedirectEventArgs
{
    public string RedirectUrl { get; }
    
    public AuthRedirectEventArgs(string redirectUrl)
    {
        RedirectUrl = redirectUrl;
    }
}
