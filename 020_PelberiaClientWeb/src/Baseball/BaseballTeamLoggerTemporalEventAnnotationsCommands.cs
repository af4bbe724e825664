/*
 * Provides client access to temporal-event annotations from the baseball team logger. Generic
 * annotation operations come from AnnotationCommands, which, unlike ReadWriteCommands, also
 * receives the settings. One paged lookup by game is added here.
 */
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Annotation;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Baseball;

public class BaseballTeamLoggerTemporalEventAnnotationsCommands :
    AnnotationCommands<BaseballTeamLoggerTemporalEventAnnotation>,
    IBaseballTeamLoggerTemporalEventAnnotationsCommands
{
    private readonly IWebApiClient webApiClient;
    private readonly IWebClientSettings settings;
    private readonly IUriBuilder uriBuilder;

    public BaseballTeamLoggerTemporalEventAnnotationsCommands(IWebApiClient webApiClient, IWebClientSettings settings,
        IUriBuilder uriBuilder) : base(webApiClient, settings, uriBuilder)
    {
        this.webApiClient = webApiClient;
        this.settings = settings;
        this.uriBuilder = uriBuilder;
    }

    /// <summary>
    /// Resource root shared with the inherited annotation operations, nested under the base
    /// address's annotations route.
    /// </summary>
    protected override string UrlPath => settings.BaseballBaseAddress + "/annotations/baseballteamlogger/temporalevent";


    public Task<PagedResponse<BaseballTeamLoggerTemporalEventAnnotation>> GetByGame(
        string gameId, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
    {
        // The game lookup stays under UrlPath with a "getbygame" segment rather than the
        // base/games route the other classes use. The Create overload adds skip and take.
        var uri = uriBuilder.Create(UrlPath, new[] { "getbygame", gameId }, skip, take);

        return webApiClient.Get<PagedResponse<BaseballTeamLoggerTemporalEventAnnotation>>(uri, cancellationToken);
    }
}
