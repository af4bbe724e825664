namespace Pelberia.Editor.Services.Interfaces;

public interface IAppConfigurationService
{
    /// <summary>
    /// Environment name as a string.
    /// </summary>
    string Environment { get; }
    
    /// <summary>
    /// Should user know that production environment is not active
    /// </summary>
    bool IsProduction { get; }
    
    /// <summary>
    /// Should we mark the app as beta version
    /// </summary> 
    bool IsBeta { get; }

    /// <summary>
    /// Should we mark the app as public version
    /// </summary> 
    bool IsPublic { get; }
        
    /// <summary>
    /// Endpoint addresses read from configuration.
    /// </summary>
    string AuthorityUrl { get; }
    
    string WebApiUrl { get; }
    
    string RemoteCheckUrl { get; }

    string PluginUrl { get; }

    string VideoDeliveryHost { get; }

    string CustomUriScheme { get; }
    
    /// <summary>
    /// Should we allow forcing app to offline mode via command-line switch
    /// </summary>
    bool AllowForceOffline { get; }

    /// <summary>
    /// Showing Pelberia Icon next to custom Sport Icon
    /// </summary>
    bool AllowSportIcon { get; }

    /// <summary>
    /// Proxy address used for HTTP traffic.
    /// </summary>
    string HttpProxy { get; }

    string BralavanAuthorityUrl { get; }
    
    string BralavanTokenEndpoint { get; }

    string ExternalAssetEndpoint { get; }
}
