/*
 * Supplies identity server settings for the sign-in flow. The client id and secret are chosen by
 * the static IsBaseball flag, which SetSport assigns at startup, so every instance follows the
 * last value set. The authority comes from the configuration provider. The redirect URIs use the
 * loopback addresses, and login and logout each have their own list of listener ports.
 */
using Pelberia.Baseball.Resources.Core;
using Pelberia.Security.IdentityServer;

namespace Pelberia.Baseball.Core.Services.IdentityServer;

public class IdentityServerConfiguration : IIdentityServerConfiguration
{
    #region Private Fields

    private const string BaseballClientId = "BASEBALL_CLIENT_ID_PLACEHOLDER";
    private const string BaseballClientSecret = "BASEBALL_CLIENT_SECRET_PLACEHOLDER";
    private const string SoftballClientId = "SOFTBALL_CLIENT_ID_PLACEHOLDER";
    private const string SoftballClientSecret = "SOFTBALL_CLIENT_SECRET_PLACEHOLDER";
    private readonly IConfigurationProvider _configurationProvider;
    public static bool IsBaseball { get; set; }

    #endregion Private Fields

    #region Public Constructors

    public IdentityServerConfiguration(IConfigurationProvider configurationProvider)
    {
        // Throws when no configuration provider is passed.
        CommonContract.RequiresArgumentNotNull(configurationProvider != null, nameof(configurationProvider));
        _configurationProvider = configurationProvider;
    }

    #endregion Public Constructors

    #region Public Properties

    public string AuthorityUrl => _configurationProvider.AuthorityUrl;

    public string RedirectUri => "http://127.0.0.1";

    public string AlternateRedirectUri => "http://localhost";

    public string ClientId => IsBaseball ? BaseballClientId : SoftballClientId;

    public string ClientSecret => IsBaseball ? BaseballClientSecret : SoftballClientSecret;

    public string Scopes => "api.baseball api.sport api.security api.editor api.config api.delivery api.asset offline_access openid";

    /// <summary>
    /// Each call returns a new array. Every logout port below is the login port at the same index
    /// plus one, for example 7892 and 7893.
    /// </summary>
    public int[] LoginListenerPorts => [
        7892,
        7896,
        7900,
        5864,
        5868,
        36792,
        36796,
        45455,
        45459,
        56790,
        56794,
        65433,
        65437
    ];

    public int[] LogoutListenerPorts => [
        7893,
        7897,
        7901,
        5865,
        5869,
        36793,
        36797,
        45456,
        45460,
        56791,
        56795,
        65434,
        65438

    ];

    /// <summary>
    /// The access token is due for refresh once it is within two minutes of expiry.
    /// </summary>
    public TimeSpan RefreshTokenThreshold => TimeSpan.FromMinutes(2);

    #endregion Public Properties
}
