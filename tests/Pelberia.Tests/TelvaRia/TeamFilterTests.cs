/*
 * Checks that applying a team in the team filter view model enables the players filter view model,
 * which listens on the same message bus. It also checks that the SilentCancel extension returns
 * only after the cancelled task has run its finally block.
 */
using System.Windows.Input;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using ReactiveUI;
using Splat;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.Filters.Players;
using TelvaRia.Core.ViewModels.Filters.Team;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters.Players;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Games;
using TelvaRia.Model.Services;
using Pelberia.Common;
using EntityId = Pelberia.Baseball.Model.EntityId;

using static Pelberia.Tests.TelvaRia.SavedStatesTests;

namespace Pelberia.Tests.TelvaRia;

/// <summary>
/// Builds both filter view models over real message-bus state providers, with data and services
/// stubbed by method name.
/// </summary>
public class TeamFilterTests
{
    // A team applied in the team filter is a team picked for the filters that depend on it: the
    // players filter opens for it.
    [AvaloniaFact]
    public async Task A_team_applied_in_the_team_filter_opens_the_players_filter()
    {
        var league = new League(new EntityId("1", 1), "NBA", "NBA");
        var bulls = new Team(new EntityId("b", 3), "Chicago Bulls", "Bulls", "CHI", league, null!, null!);
        // The data provider returns one league, one season and only the Bulls; divisions and
        // competitions are empty.
        var data = Make<IDataProvider>((m, _) => m.Name switch
        {
            "GetLeagues" => Task.FromResult<IEnumerable<League>>(new[] { league }),
            "GetSeasons" => Task.FromResult<IEnumerable<Season>>(new[] { new Season(new EntityId("s", 4), "2024-2025", league) }),
            "GetDivisions" => Task.FromResult(Enumerable.Empty<Division>()),
            "GetCompetitions" => Task.FromResult(Enumerable.Empty<Competition>()),
            "GetTeamsWithStats" => Task.FromResult<IEnumerable<Team>>(new[] { bulls }),
            _ => null,
        });
        // One bus is shared by the applied-filters, routing and application state providers, so
        // the team view model's apply is what the players view model sees.
        var bus = new MessageBus();
        var applied = new MessageBusAppliedFiltersStateProvider(bus);
        var routing = new MessageBusFiltersRoutingStateProvider(bus);
        // The factory creates filters through this resolver, so both filter types must be
        // registered before either view model uses it.
        var resolver = new ModernDependencyResolver();
        resolver.Register(() => new TeamFilter(), typeof(TeamFilter));
        resolver.Register(() => new PlayersFilter(), typeof(PlayersFilter));
        var team = new TeamFilterViewModel(data, applied, routing, new DataFiltersFactory(resolver),
            Make<IAuthenticationService>(), Make<IScopeService>(), new ApplicationStateProvider(bus), Make<IMessageBoxService>());
        var players = new PlayersFilterViewModel(applied, routing, new DataFiltersFactory(resolver), Make<IFilterFacetsServiceFactory>());

        await team.OnNavigatedTo(null!);
        // Teams load asynchronously: this waits up to 100 × 20 ms = 2 s for the first team,
        // draining the dispatcher each round.
        for (var i = 0; i < 100 && team.Teams.Count < 1; i++)
        {
            await Task.Delay(20);
            Dispatcher.UIThread.RunJobs();
        }
        team.Teams.Selected = bulls;
        ((ICommand)team.ApplyFilterCommand).Execute(null);
        Dispatcher.UIThread.RunJobs();

        // The applied team filter now carries the Bulls' id.
        Assert.Equal(bulls.Id, applied.ApplyTeamFilter.GetCurrentTeamFilter()!.TeamId);
        Assert.True(players.IsEnabled);
    }

    // Cancelling a watcher silently waits for it to wind down: the caller goes on only once the
    // cancelled work has finished.
    [Fact]
    public async Task A_silently_cancelled_task_has_finished_when_the_cancel_returns()
    {
        var cts = new CancellationTokenSource();
        var finished = false;
        var work = Task.Run(async () =>
        {
            // The delay never ends by itself, so only cancellation gets the task to its finally
            // block, which then takes another 100 ms before setting the flag.
            try { await Task.Delay(Timeout.Infinite, cts.Token); }
            finally { await Task.Delay(100); finished = true; }
        });

        await work.SilentCancel(cts);

        // The flag is set, so SilentCancel awaited the whole finally block, not just the
        // cancellation.
        Assert.True(finished);
    }
}
