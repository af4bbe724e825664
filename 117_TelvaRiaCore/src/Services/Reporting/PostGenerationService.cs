/*
 * Builds a TaggingReport from report entries grouped by placeholder, then post-processes it.
 * AddToReport routes entries by the placeholder's grouping. Lineup grouping gives one renamed
 * placeholder per lineup, game grouping gives one GameTagPlaceholder per games key, and any other
 * grouping adds the entries as they are. Every path ends in AddToReportInternal, which fills
 * player names from the shared player lookup. Enrich works on the filled report: for game
 * groupings it loads games and competitions for the current team filter, names the game
 * placeholders and drops any without a matched game. It then merges scoring post-stage entries
 * into matching default-stage entries and appends the unmatched rest to the first default-stage
 * placeholder.
 */
using Pelberia;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.StateProviders;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Games;
using TelvaRia.Model.Reporting;
using TelvaRia.Model.Services;
using System.Collections;
using System.Linq;
using static Serilog.Log;

namespace TelvaRia.Core.Services.Reporting;

public class PostGenerationService : IPostGenerationService
{
    private readonly IDataProvider _dataProvider;
    /// <summary>
    /// Player lookup keyed by player id, used only for reading, for both single player names and
    /// lineup names.
    /// </summary>
    private readonly IReadOnlyDictionary<uint, Player> _playersLookup;
    private readonly ITagReportsStateProvider _tagReportsStateProvider;

    public PostGenerationService(IDataProvider dataProvider, IReadOnlyDictionary<uint, Player> playersLookup, ITagReportsStateProvider tagReportsStateProvider)
    {
        _dataProvider = dataProvider;
        _playersLookup = playersLookup;
        _tagReportsStateProvider = tagReportsStateProvider;
    }

    public void AddToReport(TaggingReport taggingReport, TagPlaceholder tagPlaceholder, IEnumerable<CustomReport> entries)
    {
        if (tagPlaceholder.Grouping == ExpressionGrouping.ByLineup)
            AddMultipleReportsForLineups(taggingReport, tagPlaceholder, entries);
        else if (tagPlaceholder.Grouping == ExpressionGrouping.ByGame)
            AddMultipleReportsForGames(taggingReport, tagPlaceholder, entries);
        else
            AddToReportInternal(taggingReport, tagPlaceholder, entries);
    }

    public async Task<TaggingReport> Enrich(TaggingReport report, CancellationToken token)
    {
        // Game enrichment, with its two data-provider requests, runs only when at least one
        // placeholder is grouped by game.
        if (report.Any(i => i.Key.Grouping == ExpressionGrouping.ByGame))
        {
            await EnrichGamesReports(report, token);
            // Removal must follow enrichment: a game placeholder whose GameId was not among the
            // fetched games still has Game null and is dropped here.
            RemoveExpressionsWithNoGameSet(report);
        }

        var pointReports = GetPostGenerationEntriesWithPoints(report);
        // With no scoring post-stage entries there is nothing to merge, so the report is returned
        // unchanged.
        if (!pointReports.Any()) 
            return report;
        AddNonPossessionFreeThrows(report, pointReports);

        return report;
    }

    private void AddMultipleReportsForLineups(TaggingReport taggingReport, TagPlaceholder tagPlaceholder, IEnumerable<CustomReport> entriesForTag)
    {
        // Lineups are added in order of the possessions of their play-type root aggregation entry,
        // largest first; First throws if a group has no such entry.
        foreach (IGrouping<string, CustomReport> entries in entriesForTag.GroupBy(r => r.id.LineupId)
            .OrderByDescending(g => g.First(IsPlayTypeRootAggregation).possessions))
        {
            var first = entries.First(IsPlayTypeRootAggregation);

            var newTag = tagPlaceholder.Clone();
            newTag.Name = GetLineupName(first);
            AddToReportInternal(taggingReport, newTag, entries);
        }
    }

    private async Task EnrichGamesReports(TaggingReport report, CancellationToken token)
    {
        TeamFilter teamFitlter = GetTeamFilter();

        // Games and competitions are requested concurrently and awaited together before either
        // result is read.
        var gamesTask = _dataProvider.GetGames(teamFitlter.SeasonId, teamFitlter.TeamId, teamFitlter.CompetitionId, token);
        var competitionsTask = _dataProvider.GetCompetitions(teamFitlter.LeagueId, token);

        await Task.WhenAll(gamesTask, competitionsTask);

        var games = gamesTask.Result;
        var competitions = competitionsTask.Result;

        var gamesDict = BuildDictionary(games, g => (int)g.Id.Iid, teamFitlter);
        var competitionsDict = BuildDictionary(competitions, c => (int)c.Id.Iid, teamFitlter);

        // Game placeholders whose GameId is found get the game attached and a name made of its
        // date without the year followed by the game's name.
        report.Keys
            .OfType<GameTagPlaceholder>()
            .Where(i => gamesDict.ContainsKey(i.GameId))
            .Select(i => (game: gamesDict[i.GameId], i))
            .DoNow(i =>
            {
                i.i.Game = i.game;
                i.i.Name = $"{i.game.Date.ToStringWithoutYear()} {i.game.Name}";
            });

        // This pass depends on the previous one because it reads the Game set there; placeholders
        // with no game, no competition or an unknown competition id are skipped.
        report.Keys
            .OfType<GameTagPlaceholder>()
            .Where(i => i?.Game?.Competition != null && competitionsDict.ContainsKey((int)i.Game.Competition.Id))
            .Select(i => (competition: competitionsDict[(int)i.Game.Competition.Id], i))
            .DoNow(i => i.i.Competition = i.competition);
    }

    private Dictionary<int, T> BuildDictionary<T>(IEnumerable<T> items, Func<T, int> uniqueValueCallback, TeamFilter teamFilter)
    {
        // DistinctBy keeps one item per key, so ToDictionary cannot fail on duplicates; a count
        // mismatch is only logged. Example: three games where two share Iid 7 give a two-entry
        // dictionary and one error log.
        Dictionary<int, T> dict = items.DistinctBy(i => uniqueValueCallback(i)).ToDictionary(i => uniqueValueCallback(i));
        if (dict.Count != items.Count())
            Error(
                "Data in collection {collection} doesn't have unique items. Season: {seasonIid}, competition: {competitionIid}, team: {teamIid}.", typeof(T).Name, teamFilter.SeasonId.Iid, teamFilter.CompetitionId.Iid, teamFilter.TeamId.Iid);

        return dict;
    }

    private void RemoveExpressionsWithNoGameSet(TaggingReport report)
    {
        report.Keys
            .OfType<GameTagPlaceholder>()
            .Where(p => p.Game == null)
            .ToArray()
            .DoNow(p => { report.Remove(p); });
    }

    private void AddMultipleReportsForGames(TaggingReport taggingReport, TagPlaceholder tagPlaceholder, IEnumerable<CustomReport> entriesForTag)
    {
        // Each distinct games value becomes its own GameTagPlaceholder, built from the original
        // placeholder and that key.
        entriesForTag
            .GroupBy(e => e.games)
            .DoNow(gamesItems =>
            {
                AddToReportInternal(taggingReport, 
                    GameTagPlaceholder.FromTagPlaceholder(tagPlaceholder, gamesItems.Key),
                    gamesItems);
            });
    }

    private static List<CustomReport> GetPostGenerationEntriesWithPoints(TaggingReport report)
    {
        // Candidates for merging are entries from every post-stage placeholder whose pointsMade is
        // above zero.
        List<CustomReport> resultList = report.GetPostStageTagReports()
            .SelectMany(p => p.Value)
            .Where(p => p.pointsMade > 0)
            .ToList();

        return resultList;
    }

    private static void AddNonPossessionFreeThrows(TaggingReport possessionTaggingReport, List<CustomReport> pointReports)
    {
        var standardStageEntries = possessionTaggingReport.GetDefaultStageTagReports().ToList();
        foreach (var reportEntry in standardStageEntries)
        {
            AddFreeThrowDataToExistingEntries(pointReports, reportEntry);
        }
        // Must run after every merge, because only points left unmatched by all placeholders'
        // entries are appended, and only once.
        if (standardStageEntries.Any())
            AddLeftoverFreeThrowDataAsNewEntries(pointReports, standardStageEntries[0]);
    }

    private static void AddFreeThrowDataToExistingEntries(List<CustomReport> pointReports, KeyValuePair<TagPlaceholder, List<CustomReport>> reportEntry)
    {
        foreach (CustomReport existingReportEntry in reportEntry.Value)
        {
            // Each entry takes the first scoring entry with an equivalent id; removing that entry
            // afterwards stops it from being merged into a later entry or placeholder.
            CustomReport pointEntry = pointReports.FirstOrDefault(p => p.id.IsEquivalentTo(existingReportEntry.id));
            if (pointEntry == null)
                continue;

            existingReportEntry.pointsMade += pointEntry.pointsMade;
            existingReportEntry.ftattempt += pointEntry.ftattempt;
            existingReportEntry.ftmade += pointEntry.ftmade;
            existingReportEntry.ftmiss += pointEntry.ftmiss;
            existingReportEntry.fttimes += pointEntry.fttimes;
            // The percentage is recomputed from the summed totals, e.g. 3 made of 4 attempted
            // gives 75; because the division is done in double, zero attempts give NaN or infinity
            // rather than an exception.
            existingReportEntry.FtPercentage = existingReportEntry.ftmade / (double)existingReportEntry.ftattempt * 100;

            // 3 === 1 | 2
            existingReportEntry.GenerationStageTypes = ReportGenerationStageType.P_Complete | ReportGenerationStageType.C_Combined;

            pointReports.Remove(pointEntry);
        }
    }

    private static void AddLeftoverFreeThrowDataAsNewEntries(List<CustomReport> pointReports, KeyValuePair<TagPlaceholder, List<CustomReport>> reportEntry)
    {
        if (pointReports.Any())
        {
            // Whatever remains is appended to the first default-stage placeholder.
            pointReports.DoNow(p => p.GenerationStageTypes = ReportGenerationStageType.C_Stable);
            reportEntry.Value.AddRange(pointReports);
        }
    }

    private void AddToReportInternal(TaggingReport taggingReport, TagPlaceholder tagPlaceholder, IEnumerable<CustomReport> entriesForTag)
    {
        // Player names are set on the entries before they are copied into a list and stored under
        // the placeholder.
        EnrichWithPlayers(entriesForTag);
        taggingReport.Add(tagPlaceholder, entriesForTag.ToList());
    }

    private void EnrichWithPlayers(IEnumerable<CustomReport> entries)
    {
        // Entries with Playerid 0, or with a player id missing from the lookup, keep their
        // existing Player value.
        entries
            .Where(e => e.id.Playerid != 0)
            .Select(e => (reportEntry: e, playerName: GetPlayerName(e.id.Playerid)))
            .Where(i => i.playerName != null)
            .DoNow(i => i.reportEntry.Player = i.playerName);
    }

    private string GetPlayerName(uint playerId)
    {
        // An unknown id leaves player null, so the method returns null instead of throwing.
        _playersLookup.TryGetValue(playerId, out Player player);
        return player?.Name;
    }

    private string GetLineupName(CustomReport entry)
    {
        List<Player> players = new List<Player>();
        uint[] ids = entry.id.LineupIds;
        ids.DoNow(id =>
        {
            if (_playersLookup.TryGetValue(id, out Player player))
                players.Add(player);
        });

        // If any lineup id is missing from the lookup, the entry's own Lineup text is used rather
        // than a partial list of names.
        if (players.Count != ids.Length)
            return entry.Lineup;

        // Names are sorted by player Number, so a lineup with numbers 12 and 4 lists the number-4
        // player first.
        return string.Join(", ", players.OrderBy(p => p.Number).Select(p => p.PlayerNumberName));
    }

    /// <summary>
    /// Takes the team child filter of the current or default composite filter; its season, team,
    /// competition and league ids drive the game and competition requests.
    /// </summary>
    private TeamFilter GetTeamFilter() => _tagReportsStateProvider.CompositeFilter.GetCurrentOrDefault().GetChildFilter<TeamFilter>();

    private static bool IsPlayTypeRootAggregation(CustomReport entry) => entry.id.IsPlayTypeRootAggregation();
}
