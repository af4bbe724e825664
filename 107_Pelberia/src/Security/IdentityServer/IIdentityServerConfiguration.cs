/*
 * Supplies the authority, client credentials, redirect URI and scopes used to build the OIDC
 * client, plus listener ports and a refresh threshold.
 */
using System;

namespace Pelberia.Security.IdentityServer;


public interface IIdentityServerConfiguration
{
    string AuthorityUrl { get; }
    string RedirectUri { get; }
    string ClientId { get; }
    string ClientSecret { get; }
    string Scopes { get; }

    int[] LoginListenerPorts { get; }
    int[] LogoutListenerPorts { get; }

    TimeSpan RefreshTokenThreshold { get; }
}
