/*
 * Requests a team's game schedule from the operations customer endpoint. It turns each filter list
 * into indexed query parameters, then adds paging. Every call uses CancellationToken.None, so
 * callers cannot cancel it.
 */
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Operations;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Operations;
using LanvaLix.Operations.Customer;

namespace Pelberia.Client.Web.Operations;

public class CustomerCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : ICustomerCommands
{
    private readonly IWebApiClient webApiClient = webApiClient;
    private readonly IWebClientSettings settings = settings;
    private readonly IUriBuilder uriBuilder = uriBuilder;

    protected string UrlPath => this.settings.OperationsBaseAddress + "/customer";

    public Task<PagedResponse<TeamGameSchedule>> GetTeamGameSchedule(string teamId, IList<string> leagueIds, IList<string> seasonIds, IList<string> conferenceIds, IList<string> divisionIds,  int? skip = null, int? take = null)
    {
        var uri = this.uriBuilder.Create(UrlPath, "game", "schedule");

        // teamId is always added, even when it is null or empty. The list filters below are added
        // only when they have entries.
        var pars = new Dictionary<string, string>
        {
            ["teamId"] = teamId
        };

        if (leagueIds != null && leagueIds.Count > 0)
        {
            for (var i = 0; i < leagueIds.Count; i++)
            {
                // Keys are indexed within each list. For example, leagueIds ["a","b"] gives
                // leagueIds[0]=a and leagueIds[1]=b. A null or empty list adds nothing.
                pars[$"leagueIds[{i}]"] = leagueIds[i];
            }
        }

        if (conferenceIds != null && conferenceIds.Count > 0)
        {
            for (var i = 0; i < conferenceIds.Count; i++)
            {
                pars[$"conferenceIds[{i}]"] = conferenceIds[i];
            }
        }

        if (divisionIds != null && divisionIds.Count > 0)
        {
            for (var i = 0; i < divisionIds.Count; i++)
            {
                pars[$"divisionIds[{i}]"] = divisionIds[i];
            }
        }

        if (seasonIds != null && seasonIds.Count > 0)
        {
            for (var i = 0; i < seasonIds.Count; i++)
            {
                pars[$"seasonIds[{i}]"] = seasonIds[i];
            }
        }

        // The filter parameters are appended first, then paging is appended to the same URI.
        uri = this.uriBuilder.AppendQueryParameters(uri, pars.ToArray());

        uri = this.uriBuilder.AppendPagingParameters(uri, skip, take);

        return this.webApiClient.Get<PagedResponse<TeamGameSchedule>>(uri, CancellationToken.None);
    }
}
