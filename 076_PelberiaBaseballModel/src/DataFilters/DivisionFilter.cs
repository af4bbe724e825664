/*
 * Filters multi-game at-bat events by the division of the teams in each game, or by conference for
 * college games. Distinct choices are collected from the events' games, sorted by league
 * abbreviation and then by name, and labelled from a fixed table keyed by division id, with a
 * "name (league)" fallback. The selection is saved to and restored from the Divisions array of a
 * selection state. An event stays in when a counted team matches the selected value. The away team
 * counts only for game sessions or updated-lineup practice sessions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Resources.Model.MultiGame;
using Pelberia.Baseball.Model.Games;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters
{
    public sealed class DivisionFilter : ConferenceDivisionBaseFilter
    {
        /// <summary>
        /// Maps a division id string to a function that builds the display label from a league
        /// name. If two constants share an id, the collection initializer throws ArgumentException
        /// at construction.
        /// </summary>
        private readonly IDictionary<string, Func<string, string>> _refFilterInfo;

        internal DivisionFilter(IDbConstantsService dbConstantsService)
            : base(dbConstantsService)
        {
            _refFilterInfo = new Dictionary<string, Func<string, string>>
            {
                { dbConstantsService.AmericanLeagueWest.Id.Id, leagueName => GetDivisionNameString(DataFilterResources.AmericanLeagueWest, leagueName) },
                { dbConstantsService.AmericanLeagueCentral.Id.Id, leagueName => GetDivisionNameString(DataFilterResources.AmericanLeagueCentral, leagueName) },
                { dbConstantsService.AmericanLeagueEast.Id.Id, leagueName => GetDivisionNameString(DataFilterResources.AmericanLeagueEast, leagueName) },
                { dbConstantsService.NationalLeagueWest.Id.Id, leagueName => GetDivisionNameString(DataFilterResources.NationalLeagueWest, leagueName) },
                { dbConstantsService.NationalLeagueCentral.Id.Id, leagueName => GetDivisionNameString(DataFilterResources.NationalLeagueCentral, leagueName) },
                { dbConstantsService.NationalLeagueEast.Id.Id, leagueName => GetDivisionNameString(DataFilterResources.NationalLeagueEast, leagueName) },
                { dbConstantsService.NpbCnt.Id.Id, leagueName => GetDivisionNameString(DataFilterResources.CentralLeague, leagueName) },
                { dbConstantsService.NpbPac.Id.Id, leagueName => GetDivisionNameString(DataFilterResources.PacificLeague, leagueName) }
            };
        }

        /// <summary>
        /// The leading newline puts the division line on its own row when summaries are joined.
        /// </summary>
        public override string Summary => $"{Environment.NewLine}{DataFilterResources.Division}: {base.Summary}";

        /// <summary>
        /// A null base short summary becomes an empty string, so callers of this filter get null
        /// only if the base returns null and the coalesce is removed.
        /// </summary>
        public override string? ShortSummary => base.ShortSummary ?? "";

        protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
        {
            ModelContract.RequiresArgumentNotNull(selectionState != null, nameof(selectionState));
            // Copies the current selection into an array so the saved state holds a snapshot of
            // it.
            selectionState!.Divisions = Selected.ToArray();
        }

        protected override void LoadSelection(IDataFilterSelectionSource source)
        {
            ModelContract.RequiresArgumentNotNull(source != null, nameof(source));
            // A source without state or without saved divisions leaves the current selection as it
            // is.
            if (source?.State?.Divisions == null) return;
            // Facets for the saved divisions are created first, and then the same list is
            // selected.
            CreateFacets(source.State.Divisions, false);
            SelectFrom(source.State.Divisions);
        }

        protected override IEnumerable<EntityRefFilterInfo> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
        {
            // A null or empty input yields an empty array. DistinctBy keeps the first tuple seen
            // for each id. League abbreviations are compared ordinally, so "AL" sorts before "NL",
            // and names within a league use the default string order.
            if (items != null && items.Any())
                return items.SelectMany(p => GetDivisions(p.AtBat.InningHalf.Inning.Game)).DistinctBy(ci => ci.Item1)
                    .OrderBy(c => c.Item3, new FuncComparer<string>((l1, l2) => string.Compare(l1, l2, StringComparison.Ordinal)))
                    .ThenBy(c => c.Item2).Select(v => GetEntityRefFilterInfo(v.Item1, v.Item2, v.Item3));
            return Array.Empty<EntityRefFilterInfo>();
        }

        /// <summary>
        /// Yields one or two tuples for each game: id, name and league abbreviation. College games
        /// use the team's conference in place of its division.
        /// </summary>
        private IEnumerable<Tuple<EntityId, string, string>> GetDivisions(IMultiGameGame game)
        {
            string leagueAbbr = game.Season.League.Abbreviation;
            if (IsCollege(game))
            {
                // The away team is included only for game sessions or updated-lineup practice
                // sessions. Otherwise only the home team contributes.
                if ((game.AggregateRootType == AggregateRootType.GameSession) ||
                    (game.SessionType == Practice.PracticeSessionType.UpdatedLineup))
                    yield return new Tuple<EntityId, string, string>(
                        game.AwayTeam.Team.Division.Conference.Id,
                        game.AwayTeam.Team.Division.Conference.Name, leagueAbbr);
                yield return new Tuple<EntityId, string, string>(
                    game.HomeTeam.Team.Division.Conference.Id,
                    game.HomeTeam.Team.Division.Conference.Name, leagueAbbr);
            }
            else
            {
                if ((game.AggregateRootType == AggregateRootType.GameSession) ||
                    (game.SessionType == Practice.PracticeSessionType.UpdatedLineup))
                    yield return new Tuple<EntityId, string, string>(
                                                                     game.AwayTeam.Team.Division.Id,
                                                                     game.AwayTeam.Team.Division.Name, leagueAbbr);
                yield return new Tuple<EntityId, string, string>(
                                                                 game.HomeTeam.Team.Division.Id, game.HomeTeam.Team.Division.Name,
                                                                 leagueAbbr);
            }
        }

        protected override bool IsFiltered(IMultiGameAtBatEvent atBatEvent, EntityRefFilterInfo value)
        {
            ArgumentNullException.ThrowIfNull(atBatEvent);
            var game = atBatEvent.AtBat.InningHalf.Inning.Game;
            // Starts false so that, when the away team is not counted, the home team alone decides
            // the match.
            bool awayMatch = false;
            bool homeMatch;
            if (IsCollege(game))
            {
                if ((game.AggregateRootType == AggregateRootType.GameSession) ||
                    (game.SessionType == Practice.PracticeSessionType.UpdatedLineup))
                    awayMatch = game.AwayTeam.Team.Division.Conference.Id.Equals(value.Id);
                homeMatch = game.HomeTeam.Team.Division.Conference.Id.Equals(value.Id);
            }
            else
            {
                if ((game.AggregateRootType == AggregateRootType.GameSession) ||
                    (game.SessionType == Practice.PracticeSessionType.UpdatedLineup))
                    awayMatch = game.AwayTeam.Team.Division.Id.Equals(value.Id);
                homeMatch = game.HomeTeam.Team.Division.Id.Equals(value.Id);
            }
            // True means the event is excluded. For example, if only the home division equals
            // value.Id, then homeMatch is true and the method returns false, so the event is kept.
            return !(awayMatch || homeMatch);
        }

        private EntityRefFilterInfo GetEntityRefFilterInfo(EntityId entity, string divisionName, string leagueName)
        {
            // A known id uses its resource name. For example, the American League West id with
            // league "MLB" gives that resource text, the delimiter and "(MLB)". An unknown
            // division "Foo" in league "XYZ" gives "Foo (XYZ)".
            string desc =
                _refFilterInfo.TryGetValue(entity.Id, out var descFunc)
                    ? descFunc.Invoke(leagueName)
                    : divisionName + " (" + leagueName + ")";
            return new (entity, desc);
        }

        private static string GetDivisionNameString(string divisionName, string leagueName)
        {
            // The separator comes from the shared resource, not a literal space, so table labels
            // follow that resource while fallback labels always use a plain space.
            return $"{divisionName}{Pelberia.Baseball.Resources.Model.Common.SpaceAsDelimiter}({leagueName})";
        }
    }
}
