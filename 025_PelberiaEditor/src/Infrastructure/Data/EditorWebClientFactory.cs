using Pelberia.Data.Web;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Infrastructure.Data;

/// <summary>
/// Points the shared web client factory at the configured Web API URL, with the Editor ping service
/// used for online checks.
/// </summary>
public class EditorWebClientFactory : SynergyWebClientFactory
{
    public EditorWebClientFactory(
        IAppConfigurationService appConfigService,
        IClientHttpClientFactory httpClientFactory,
        IOnline online)
        : base(
            appConfigService.WebApiUrl,
            httpClientFactory,
            PingService.Editor,
            online)
    {
    }
}
