/*
 * Provides game tracker commands against the operations service. Search flattens a parameter
 * object into query pairs: scalar filters go under fixed keys, id lists and enum arrays become
 * indexed keys, and dates pass through the URI builder's date formatter. The pairs are then
 * appended to the search path. The flag updates put the flag name and boolean value entirely in
 * the URL and send a PUT with an empty string body. The other updates and the batch flag read send
 * their request object as a body. Inherited read/write calls use the game-trackers path through
 * the UrlPath override.
 */
using System.Threading.Tasks;
using Pelberia.Api.Commands.Operations;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Operations;
using LanvaLix.Operations.GameTracking;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Pelberia.Client.Web.Operations;

public class GameTrackerCommands : ReadWriteCommands<GameTracker>, IGameTrackerCommands
{
    private readonly IWebApiClient webApiClient;
    private readonly IWebClientSettings settings;
    private readonly IUriBuilder uriBuilder;

    /// <summary>
    /// The base class receives the client and builder as well; these fields are this class's own
    /// references to them.
    /// </summary>
    public GameTrackerCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
    {
        this.settings = settings;
        this.webApiClient = webApiClient;
        this.uriBuilder = uriBuilder;
    }

    protected override string UrlPath => this.settings.OperationsBaseAddress + "/game-trackers";

    public Task<PagedResponse<GameTracker>> Search(SearchGameTrackerParams searchParams, CancellationToken cancellationToken = default)
    {
        // A list of pairs is used so that keys stay in the order they are added.
        var pars = new List<KeyValuePair<string, string>>();

        // These local helpers add to pars through closure. A null array adds nothing, and each
        // element gets its index, such as jobStatus[0] and jobStatus[1].
        void ProcessArrayJobStatus(string prefix, JobStatus?[] items)
        {
            if (items == null)
            {
                return;
            }

            // Statuses are sent as numbers through the nullable int cast, so a null entry gives an
            // empty string. For example, a status with value 2 at index 0 gives jobStatus[0]=2.
            pars.AddRange(items.Select((t, i) => new KeyValuePair<string, string>($"{prefix}[{i}]", ((int?)t).ToString())));
        }

        void ProcessArray(string prefix, JobType?[] items)
        {
            if (items == null)
            {
                return;
            }

            // Job types use their own ToString rather than the numeric cast used for statuses. A
            // null entry gives an empty string.
            pars.AddRange(items.Select((t, i) => new KeyValuePair<string, string>($"{prefix}[{i}]", t.ToString())));
        }

        // An empty sportId is skipped as well as a null one. Assignee, below, is skipped only when
        // it is null.
        if (!string.IsNullOrEmpty(searchParams.SportId))
        {
            pars.Add(new KeyValuePair<string, string>("sportId", searchParams.SportId));
        }

        // The id lists are added under these keys in this order, before the job type and status
        // arrays.
        FillPairs(pars, "leagueIds", searchParams.LeagueIds);
        FillPairs(pars, "divisionIds", searchParams.DivisionIds);
        FillPairs(pars, "conferenceIds", searchParams.ConferenceIds);
        FillPairs(pars, "teamIds", searchParams.TeamIds);
        FillPairs(pars, "competitionIds", searchParams.CompetitionIds);
        FillPairs(pars, "seasonIds", searchParams.SeasonIds);

        ProcessArray("jobTypes", searchParams.JobTypes);
        ProcessArrayJobStatus("jobStatus", searchParams.JobStatuses);

        if (searchParams.Assignee != null)
        {
            pars.Add(new KeyValuePair<string, string>("assignee", searchParams.Assignee));
        }

        if (searchParams.Lineup != null)
        {
            pars.Add(new KeyValuePair<string, string>("lineup", searchParams.Lineup.ToString()));
        }

        if (searchParams.DateInterval != null)
        {
            pars.Add(new KeyValuePair<string, string>("dateInterval", searchParams.DateInterval.ToString()));
        }

        if (searchParams.GameOwnerType.HasValue)
        {
            pars.Add(new KeyValuePair<string, string>("gameOwner", searchParams.GameOwnerType.ToString()));
        }

        // Paging is sent here as ordinary query pairs, not through AppendPagingParameters.
        if (searchParams.Skip.HasValue)
        {
            pars.Add(new KeyValuePair<string, string>("skip", searchParams.Skip.ToString()));
        }

        if (searchParams.Take.HasValue)
        {
            pars.Add(new KeyValuePair<string, string>("take", searchParams.Take.ToString()));
        }

        if (searchParams.BeginDate.HasValue)
        {
            // Dates are formatted by the URI builder, so the query text follows its date format.
            // Only dates that were supplied are added.
            pars.Add(new KeyValuePair<string, string>("beginDate", this.uriBuilder.FormatDateAsQueryParameter(searchParams.BeginDate.Value)));
        }

        if (searchParams.EndDate.HasValue)
        {
            pars.Add(new KeyValuePair<string, string>("endDate", this.uriBuilder.FormatDateAsQueryParameter(searchParams.EndDate.Value)));
        }

        var uri = this.uriBuilder.Create(this.UrlPath, "search");

        // Query pairs are appended only when at least one filter was set, so an empty search
        // requests the bare search path.
        if (pars.Count > 0)
        {
            uri = this.uriBuilder.AppendQueryParameters(uri, pars.ToArray());
        }

        return this.webApiClient.Get<PagedResponse<GameTracker>>(uri, cancellationToken);
    }

    public Task<Response<GameTracker>> GetByIid(uint iid, CancellationToken cancellationToken = default)
    {
        // This looks up a tracker by its numeric iid, written as decimal text in the path directly
        // after game-trackers.
        return this.webApiClient.Get<Response<GameTracker>>(this.uriBuilder.Create(this.UrlPath, iid.ToString()), cancellationToken);
    }

    public Task<Response> UpdateMetadata(GameTracker item)
    {
        throw new NotImplementedException();
    }

    public Task<Response> UpdateHasValidVideoFlag(string id, bool value)
    {
        // The flag value goes in the path as the text from bool.ToString, which is "True" or
        // "False". The PUT body is an empty string.
        var url = this.uriBuilder.Create(UrlPath, id, "flags", "update", "has-valid-video", value.ToString());
        return this.webApiClient.Put<string, Response>(url, string.Empty);
    }

    public Task<Response> UpdateHaltNotificationsFlag(string id, bool value)
    {
        var url = this.uriBuilder.Create(UrlPath, id, "flags", "update", "halt-notifications", value.ToString());
        return this.webApiClient.Put<string, Response>(url, string.Empty);
    }

    public Task<Response<GameTrackerWorkflowFlags>> GetGameTrackerWorkflowFlags(string id)
    {
        var url = this.uriBuilder.Create(UrlPath, id, "flags");
        return this.webApiClient.Get<Response<GameTrackerWorkflowFlags>>(url, CancellationToken.None);
    }

    public Task<Response> UpdateEventValidationSummary(string id, GameValidationSummary summary)
    {
        var url = this.uriBuilder.Create(UrlPath, id, "event-validation-summary", "update");
        return this.webApiClient.Post<GameValidationSummary, Response>(url, summary);
    }

    public Task<Response> UpdateLoggedEventsCount(string id, UpdateLoggedEventsCountRequest request)
    {
        var url = this.uriBuilder.Create(UrlPath, id, "update-logged-events-count");
        return this.webApiClient.Put<UpdateLoggedEventsCountRequest, Response>(url, request);
    }

    public Task<PagedResponse<GameTrackerWorkflowFlags>> GetGameTrackersWorkflowFlags(GetGameTrackersWorkflowFlagsRequest request)
    {
        var url = this.uriBuilder.Create(UrlPath, "get", "flags");
        // This reads flags for many trackers with a POST to get/flags, whose body is the request
        // object.
        return this.webApiClient.Post<GetGameTrackersWorkflowFlagsRequest, PagedResponse<GameTrackerWorkflowFlags>>(url, request, CancellationToken.None);
    }

    public Task<Response> UpdateSimultaneousLoggingFlag(string id, bool value)
    {
        var url = this.uriBuilder.Create(UrlPath, id, "flags", "update", "simultaneous-logging", value.ToString());
        return this.webApiClient.Put<string, Response>(url, string.Empty);
    }
}
