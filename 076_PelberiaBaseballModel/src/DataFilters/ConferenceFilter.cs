/*
 * Offers conferences as facets for filtering at-bat events. For college leagues the facets are
 * team divisions, and for other leagues they are team conferences. The away team is counted only
 * for games and batting practice, and the home team is always counted. BuildDistinctValues and
 * IsFiltered follow the same rules, so the facets offered match what the predicate compares
 * against. The selection is saved to and restored from the Conferences field of the selection
 * state.
 */
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class ConferenceFilter:ConferenceDivisionBaseFilter
{
    internal ConferenceFilter(IDbConstantsService dbConstantsService) : base(dbConstantsService)
    {
    }
        
    /// <summary>
    /// Starts with a line break and the localized label, so the summary reads as its own line after
    /// the other summaries.
    /// </summary>
    public override string Summary => "\n" + Resources.Model.MultiGame.DataFilter.Conference + ": " + base.Summary;
    public override string ShortSummary
    {
        // A null base summary becomes an empty string.
        get { return base.ShortSummary ?? ""; }
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState != null, "selectionState");

        selectionState.Conferences = Selected.ToArray();
    }

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source != null, "source");

        // Does nothing when there is no source, no state or no saved conferences.
        if (source?.State?.Conferences == null)
            return;

        // The facets are built from the saved values themselves before selecting, so each saved
        // value has a facet to select even when no events are loaded.
        CreateFacets(source.State.Conferences);
        SelectFrom(source.State.Conferences!);
    }

    protected override IEnumerable<EntityRefFilterInfo> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
    {
        // A null or empty sequence gives no facets.
        if (items == null || !items.Any())
            return Array.Empty<EntityRefFilterInfo>();

        // DistinctBy keeps the first tuple for each id, so if one conference appears under two
        // leagues, the first label found is used.
        var conferences = items
            .SelectMany(p => GetConferences(p.AtBat.InningHalf.Inning.Game))
            .DistinctBy(c => c.Item1);

        // Sorting is by league abbreviation, compared ordinally, and then by name; each label
        // reads as the name followed by the league in parentheses.
        var distinctRecords = conferences
            .OrderBy(c => c.Item3, StringComparer.Ordinal)
            .ThenBy(c => c.Item2)
            .Select(v => new EntityRefFilterInfo(v.Item1, v.Item2 + " (" + v.Item3 + ")"));

        return distinctRecords;
    }

    private IEnumerable<Tuple<EntityId, string, string>> GetConferences(IMultiGameGame game)
    {
        var leagueAbbr = game.Season.League.Abbreviation;

        if (IsCollege(game))
        {
            // The away team is included only for full games or batting practice.
            if (game.AggregateRootType == AggregateRootType.Game ||
                game.SessionType == Practice.PracticeSessionType.BattingPractice)
            {
                yield return new(game.AwayTeam.Team.Division.Id, game.AwayTeam.Team.Division.Name, leagueAbbr);
            }

            yield return new(game.HomeTeam.Team.Division.Id, game.HomeTeam.Team.Division.Name, leagueAbbr);
            yield break;
        }

        if (game.AggregateRootType == AggregateRootType.Game ||
            game.SessionType == Practice.PracticeSessionType.BattingPractice)
        {
            yield return new(game.AwayTeam.Team.Division.Conference.Id, game.AwayTeam.Team.Division.Conference.Name, leagueAbbr);
        }

        yield return new(game.HomeTeam.Team.Division.Conference.Id, game.HomeTeam.Team.Division.Conference.Name, leagueAbbr);
    }

    protected override bool IsFiltered(IMultiGameAtBatEvent atBatEvent, EntityRefFilterInfo value)
    {
        ArgumentNullException.ThrowIfNull(atBatEvent);

        // An event with no game returns true.
        if (atBatEvent.AtBat.InningHalf.Inning.Game == null)
            return true;

        var game = atBatEvent.AtBat.InningHalf.Inning.Game;
        bool away = false;
        bool home;

        if (IsCollege(game))
        {
            if (game.AggregateRootType == AggregateRootType.Game ||
                game.SessionType == Practice.PracticeSessionType.BattingPractice)
            {
                away = game.AwayTeam.Team.Division.Id.Equals(value.Id);
            }

            home = game.HomeTeam.Team.Division.Id.Equals(value.Id);
        }
        else
        {
            if (game.AggregateRootType == AggregateRootType.Game ||
                game.SessionType == Practice.PracticeSessionType.BattingPractice)
            {
                away = game.AwayTeam.Team.Division.Conference.Id.Equals(value.Id);
            }

            home = game.HomeTeam.Team.Division.Conference.Id.Equals(value.Id);
        }

        // The result is true only when neither compared team's id equals the value's id.
        var teamMatches = away || home;
        return !teamMatches;
    }
}
