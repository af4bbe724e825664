/*
 * Converts a legacy GamesFilter into a DataFiltersSelectionState by turning each populated legacy
 * field into the matching selection state. A team selection is built first by resolving league,
 * season, division, competition and team ids through ITeamsService lookups. Games, lineups, ball
 * handlers, opponents, primary defenders, period and spread are converted only when the legacy
 * team is non-empty, and they read their scope from that selection; most of them store a clone of
 * it. Shot, out-of-bounds, tag-author and play-type filters are converted whether or not a team is
 * set. Id-based entries are matched against fetched lists and dropped when absent, while
 * name-based entries go through string switches that throw for unknown names.
 */
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.DefenseHalfCourt;
using TelvaRia.Model.DataFilters.DerivedFromAfterPass;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.OutOfBounds;
using TelvaRia.Model.DataFilters.PlayTypes;
using TelvaRia.Model.DataFilters.PlayTypesDriveDirections;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.Persistance.Tags;
using TelvaRia.Model.DataFilters.PrimaryDefenders;
using TelvaRia.Model.DataFilters.ShotDistances;
using TelvaRia.Model.DataFilters.ShotResults;
using TelvaRia.Model.DataFilters.ShotTypes;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Games;
using TelvaRia.Model.Legacy.DataFilters.Persistance;
using TelvaRia.Model.Services;
using ShotType = TelvaRia.Model.Legacy.DataFilters.Persistance.ShotType;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelvaRia.Data.Legacy.Services
{
    public class LegacyFiltersStateConverter : ILegacyFiltersStateConverter
    {
        /// <summary>
        /// Used for games, players, seasons, competitions, team details and tag authors; opponent
        /// teams come from _gameStatsServiceFacade instead.
        /// </summary>
        private readonly ITeamsService _dataProvider;
        private readonly IGameStatsServiceFacade _gameStatsServiceFacade;
        private readonly ITagsCache _tagsCache;
        /// <summary>
        /// Only read in ConvertToCustomerTagFilter, to get the current user's team id.
        /// </summary>
        private readonly IAuthenticationService _authenticationService;

        public LegacyFiltersStateConverter(
            ITeamsService dataProvider,
            IGameStatsServiceFacade gameStatsServiceFacade,
            ITagsCache tagsCache,
            IAuthenticationService authenticationService)
        {
            _dataProvider = dataProvider;
            _gameStatsServiceFacade = gameStatsServiceFacade;
            _tagsCache = tagsCache;
            _authenticationService = authenticationService;
        }

        /// <summary>
        /// The team selection is awaited before any team-scoped conversion because those
        /// conversions read its LeagueId, SeasonId, CompetitionId and TeamId. Conversions run one
        /// after another. A conversion that matches nothing returns null, and that null is assigned
        /// to the property. An unknown name in a switch-based mapping, or a malformed identifier,
        /// throws and aborts the whole conversion.
        /// </summary>
        public async Task<DataFiltersSelectionState> ConvertFiltersState(GamesFilter sourceFilter)
        {
            DataFiltersSelectionState filtersState = new DataFiltersSelectionState();

            if (!sourceFilter.Team.IsEmpty)
            {
                TeamFilterSelectionState teamFilter = await ConvertToTeamFilter(sourceFilter);

                filtersState.Team = teamFilter;

                if (IsNotEmpty(sourceFilter.GamesIids))
                {
                    filtersState.Games = await ConvertToGamesFilter(sourceFilter.GamesIids, teamFilter);
                }

                if (IsNotEmpty(sourceFilter.LineupTrackers))
                {
                    filtersState.OffensiveLineup = await ConvertToLineupFilter(sourceFilter.LineupTrackers, teamFilter, isOffensive: true);
                }

                if (IsNotEmpty(sourceFilter.DefenseLineup))
                {
                    filtersState.DefensiveLineup = await ConvertToLineupFilter(sourceFilter.DefenseLineup, teamFilter, isOffensive: false);
                }

                if (IsNotEmpty(sourceFilter.BallHandlers))
                {
                    filtersState.BallHandlers = await ConvertToBallHandlersFilter(sourceFilter.BallHandlers, teamFilter);
                }

                if (IsNotEmpty(sourceFilter.OpponentTeams))
                {
                    filtersState.Opponents = await ConvertToOpponentsFilter(sourceFilter.OpponentTeams, teamFilter);
                }

                if (IsNotEmpty(sourceFilter.DefensivePlayers))
                {
                    filtersState.PrimaryDefenders = await ConvertToPrimaryDefendersFilter(sourceFilter.DefensivePlayers, teamFilter);
                }

                if (IsNotEmpty(sourceFilter.Periods))
                {
                    filtersState.PeriodTime = ConvertToPeriodTimeFilter(sourceFilter.Periods, teamFilter);
                }

                if (IsNotEmpty(sourceFilter.Spreads))
                {
                    filtersState.Spread = ConvertToSpreadFilter(sourceFilter.Spreads, teamFilter);
                }
            }

            // ShotTypes is checked only for null, not for emptiness. An empty array still reaches
            // ConvertToShotTypesFilter, which then returns null. OfType drops entries that are not
            // legacy ShotType.
            if (sourceFilter.ShotTypes != null)
            {
                filtersState.ShotTypes = ConvertToShotTypesFilter(sourceFilter.ShotTypes.OfType<ShotType>().ToArray());
            }

            if (IsNotEmpty(sourceFilter.Results))
            {
                filtersState.ShotResults = ConvertToShotResultsFilter(sourceFilter.Results);
            }

            if (IsNotEmpty(sourceFilter.ShotsDistances))
            {
                // Sets the nested BespokeShotDistances on the existing ShotDistances object
                // instead of replacing ShotDistances itself.
                filtersState.ShotDistances.BespokeShotDistances = ConvertToShotDistancesFilter(sourceFilter.ShotsDistances);
            }

            if (IsNotEmpty(sourceFilter.OutOfBounds))
            {
                filtersState.OutOfBoundsTypes = ConvertToOutOfBoundsFilter(sourceFilter.OutOfBounds);
            }

            if (IsNotEmpty(sourceFilter.TaggedByUsers))
            {
                filtersState.TagAuthors = await ConvertToTagAuthorsFilter(sourceFilter.TaggedByUsers);
            }

            // One combined state is created if any of the three lists has entries. The helper then
            // fills only the parts whose own list is non-empty, so the other parts keep their
            // defaults.
            if (IsNotEmpty(sourceFilter.PlayTypes)
                || IsNotEmpty(sourceFilter.DriveDirections)
                || IsNotEmpty(sourceFilter.PostupDrives))
            {
                filtersState.PlayTypesDriveDirections = ConvertToPlayTypesDriveDirectionsFilter(sourceFilter);
            }

            if (IsNotEmpty(sourceFilter.DerivedFrom) || IsNotEmpty(sourceFilter.AfterPass))
            {
                filtersState.DerivedFromAfterPass = ConvertToDerivedFromAfterPassFilter(sourceFilter);
            }

            if (IsNotEmpty(sourceFilter.Defenses) || IsNotEmpty(sourceFilter.DoubleTraps))
            {
                filtersState.DefenseHalfCourt = ConvertToDefenseHalfCourtFilter(sourceFilter);
            }

            return filtersState;
        }

        /// <summary>
        /// Returns null for an empty array. Each value is converted with a numeric enum cast, so
        /// this relies on the legacy and filtration shot-type numbers lining up.
        /// </summary>
        public ShotTypesFilterSelectionState? ConvertToShotTypesFilter(ShotType[] sourceFilter)
        {
            if (!sourceFilter.Any())
            {
                return null;
            }

            return new ShotTypesFilterSelectionState
            {
                FiltrationShotTypes = sourceFilter.Select(i => (FiltrationShotType)i.FiltrationShotType).ToArray()
            };
        }

        /// <summary>
        /// League is resolved first because the season and competition lookups are scoped to it,
        /// and TeamId must exist before the division lookup. Season or competition ids that don't
        /// match fall back to EntityId.Empty. ConferenceId is not assigned here, so it keeps
        /// whatever the new instance holds.
        /// </summary>
        private async Task<TeamFilterSelectionState> ConvertToTeamFilter(GamesFilter sourceFilter)
        {
            TeamFilterSelectionState targetTeamFilter = new TeamFilterSelectionState();

            targetTeamFilter.LeagueId = ConvertToEntityId(sourceFilter.League);
            targetTeamFilter.SeasonId = await GetSeasonId(targetTeamFilter.LeagueId, sourceFilter.Season);
            targetTeamFilter.DivisionId = ConvertToEntityId(sourceFilter.Division);
            targetTeamFilter.CompetitionId = await GetCompetitionId(targetTeamFilter.LeagueId, sourceFilter.CompetitionId);
            targetTeamFilter.TeamId = ConvertToEntityId(sourceFilter.Team);
            targetTeamFilter.TeamDivisionId = await GetTeamDivisionId(targetTeamFilter.TeamId);
            targetTeamFilter.Defensive = sourceFilter.Defensive;

            return targetTeamFilter;
        }

        /// <summary>
        /// Single-game overload: wraps the Iid in a one-element array and reuses the collection
        /// version.
        /// </summary>
        public Task<GamesFilterSelectionState?> ConvertToGamesFilter(uint gameIid, TeamFilterSelectionState teamFilter)
        {
            return ConvertToGamesFilter(new[] { gameIid }, teamFilter);
        }

        private async Task<GamesFilterSelectionState?> ConvertToGamesFilter(IReadOnlyCollection<uint> gamesIids, TeamFilterSelectionState teamFilter)
        {
            // Fetches every game for the season, team and competition (EntityId.Empty when
            // CompetitionId is null) and keeps those whose Iid is requested. For example,
            // requested {5, 9} against fetched Iids 5 and 7 yields only the id for 5. Requested
            // ids with no fetched game are silently dropped.
            EntityId[] gameIds = (await _dataProvider.GetGames(teamFilter.SeasonId, teamFilter.TeamId, teamFilter.CompetitionId ?? EntityId.Empty))
                .Where(g => gamesIids.Contains(g.Id.Iid))
                .Select(g => g.Id).ToArray();

            if (!gameIds.Any())
            {
                return null;
            }

            return new GamesFilterSelectionState
            {
                Team = teamFilter.Clone(),
                GamesIds = gameIds
            };
        }

        /// <summary>
        /// The flag passed to GetPlayersWithStats is isOffensive for a non-defensive team and its
        /// negation for a defensive one. So for a defensive team, offensive lineups are matched
        /// against the player list fetched with false.
        /// </summary>
        public async Task<LineupFilterSelectionState?> ConvertToLineupFilter(LineupTracker[] lineupTrackers,
            TeamFilterSelectionState teamFilter, bool isOffensive)
        {
            // show players from other team when filtering defensive lineups for the team
            bool defensive = teamFilter.Defensive ? !isOffensive : isOffensive;

            List<Model.Games.Player> allPlayers = await _dataProvider.GetPlayersWithStats(teamFilter.LeagueId, teamFilter.SeasonId, teamFilter.CompetitionId ?? EntityId.Empty, teamFilter.TeamId, defensive);
            // Keyed by the Iid as a string because LineupTracker.Id is a string. When a key has
            // several players, First picks the earliest in the fetched list.
            ILookup<string, Model.Games.Player> playersDictionary = allPlayers.ToLookup(p => p.Id.Iid.ToString());
            // Keeps only trackers on the side being converted: an offensive call keeps trackers
            // with Defensive false, a defensive call those with Defensive true. It also keeps only
            // trackers whose id matches a fetched player; the rest are dropped.
            PlayerSelection[] selectedPlayers = lineupTrackers
                .Where(lt => lt.Defensive != isOffensive && playersDictionary.Contains(lt.Id))
                .Select(p => new PlayerSelection { PlayerId = playersDictionary[p.Id].First().Id, OnCourt = p.OnCourt })
                .ToArray();

            if (!selectedPlayers.Any())
            {
                return null;
            }

            return new LineupFilterSelectionState
            {
                Team = teamFilter.Clone(),
                SelectedPlayers = selectedPlayers
            };
        }

        /// <summary>
        /// The fetched player side is the negation of the team's Defensive flag. Each matched
        /// handler keeps its PrePass and PostPass flags, and unmatched ids are dropped.
        /// </summary>
        public async Task<BallHandlersFilterSelectionState?> ConvertToBallHandlersFilter(BallHandler[] lineupTrackers,
            TeamFilterSelectionState teamFilter)
        {
            List<Model.Games.Player> allPlayers = await _dataProvider.GetPlayersWithStats(teamFilter.LeagueId,
                teamFilter.SeasonId, teamFilter.CompetitionId ?? EntityId.Empty, teamFilter.TeamId,
                offense: !teamFilter.Defensive);

            ILookup<string, Model.Games.Player> playersDictionary = allPlayers.ToLookup(p => p.Id.Iid.ToString());
            BallHandlerSelection[] selectedPlayers = lineupTrackers
                .Where(lt => playersDictionary.Contains(lt.Id))
                .Select(p => new BallHandlerSelection
                {
                    PlayerId = playersDictionary[p.Id].First().Id,
                    PrePass = p.PrePass,
                    PostPass = p.PostPass
                })
                .ToArray();

            if (!selectedPlayers.Any())
            {
                return null;
            }

            return new BallHandlersFilterSelectionState
            {
                Team = teamFilter.Clone(),
                SelectedPlayers = selectedPlayers
            };
        }

        /// <summary>
        /// Play types are matched by enum name, not by number: each PlayType's ToString result is
        /// parsed as a FiltrationPlayType. A name with no counterpart becomes
        /// FiltrationPlayType.None instead of throwing. Drive directions and post-ups use string
        /// switches, which throw NotSupportedException for unknown names.
        /// </summary>
        private PlayTypesDriveDirectionsSelectionState ConvertToPlayTypesDriveDirectionsFilter(GamesFilter sourceFilter)
        {
            PlayTypesDriveDirectionsSelectionState playTypesDriveDirectionsFilter = new PlayTypesDriveDirectionsSelectionState();

            if (IsNotEmpty(sourceFilter.PlayTypes))
            {
                playTypesDriveDirectionsFilter.PlayTypes = new MainPlayTypesFilterSelectionState
                {
                    FiltrationItems = sourceFilter.PlayTypes.OfType<PlayTypeEntity>()
                        .Select(pt => Enum.TryParse(pt.PlayType.ToString(), out FiltrationPlayType playType) ? playType : FiltrationPlayType.None).ToArray()
                };
            }

            if (IsNotEmpty(sourceFilter.DriveDirections))
            {
                playTypesDriveDirectionsFilter.DriveDirections = new DriveDirectionsFilterSelectionState
                {
                    FiltrationItems = sourceFilter.DriveDirections.OfType<GenericFilterEntity>()
                        .Select(fe => ConvertToFiltrationDriveDirection(fe.Name)).ToArray()
                };
            }

            if (IsNotEmpty(sourceFilter.PostupDrives))
            {
                playTypesDriveDirectionsFilter.PostUps = new PostUpsFilterSelectionState
                {
                    FiltrationItems = sourceFilter.PostupDrives.OfType<GenericFilterEntity>()
                        .Select(fe => ConvertToFiltrationPostUp(fe.Name)).ToArray()
                };
            }

            return playTypesDriveDirectionsFilter;
        }

        /// <summary>
        /// DerivedFrom values are converted by a numeric cast from PlayType, unlike the name-based
        /// parse used for play types. AfterPass names go through a switch that throws for unknown
        /// names.
        /// </summary>
        private DerivedFromAfterPassSelectionState ConvertToDerivedFromAfterPassFilter(GamesFilter sourceFilter)
        {
            DerivedFromAfterPassSelectionState derivedFromAfterPassFilter = new DerivedFromAfterPassSelectionState();

            if (IsNotEmpty(sourceFilter.DerivedFrom))
            {
                derivedFromAfterPassFilter.DerivedFrom = new DerivedFromSelectionState
                {
                    FiltrationItems = sourceFilter.DerivedFrom.OfType<PlayTypeEntity>().Select(pt => (FiltrationDerivedFrom)pt.PlayType).ToArray()
                };
            }

            if (IsNotEmpty(sourceFilter.AfterPass))
            {
                derivedFromAfterPassFilter.AfterPass = new AfterPassSelectionState
                {
                    FiltrationItems = sourceFilter.AfterPass.OfType<GenericFilterEntity>()
                        .Select(fe => ConvertToFiltrationAfterPass(fe.Name)).ToArray()
                };
            }

            return derivedFromAfterPassFilter;
        }

        /// <summary>
        /// Single-result overload: wraps the PlayResult in a one-element IFilterEntity array so the
        /// shared OfType-and-cast path handles it.
        /// </summary>
        public ShotResultsFilterSelectionState ConvertToShotResultsFilter(PlayResult sourceFilter)
        {
            return ConvertToShotResultsFilter(new IFilterEntity[] { sourceFilter });
        }

        /// <summary>
        /// Never returns null. Entries that are not PlayResult are skipped, so a list with none of
        /// them yields an empty array.
        /// </summary>
        private ShotResultsFilterSelectionState ConvertToShotResultsFilter(IFilterEntity[] sourceFilter)
        {
            return new ShotResultsFilterSelectionState
            {
                FiltrationShotResults = sourceFilter.OfType<PlayResult>().Select(pr => (FiltrationShotResult)pr.Result).ToArray()
            };
        }

        /// <summary>
        /// Single-distance overload: wraps the value so the array version applies the same OfType
        /// filter and numeric cast.
        /// </summary>
        public BespokeShotDistancesFilterSelectionState ConvertToShotDistancesFilter(ShotDistance sourceFilter)
        {
            return ConvertToShotDistancesFilter(new IFilterEntity[] { sourceFilter });
        }

        private BespokeShotDistancesFilterSelectionState ConvertToShotDistancesFilter(IFilterEntity[] sourceFilter)
        {
            return new BespokeShotDistancesFilterSelectionState
            {
                FiltrationItems = sourceFilter.OfType<ShotDistance>().Select(sd => (FiltrationShotDistance)sd.Distance).ToArray()
            };
        }

        /// <summary>
        /// Opponents are fetched for the team's league, season, competition, division and
        /// conference scope, with missing ids passed as EntityId.Empty. Requested ids keep their
        /// input order, ids with no fetched team are dropped, and a repeated id yields a repeated
        /// entry. Returns null when nothing matches.
        /// </summary>
        private async Task<OpponentsFilterSelectionState?> ConvertToOpponentsFilter(uint[] teamsIds, TeamFilterSelectionState teamFilter)
        {
            IReadOnlyCollection<Model.Games.Team> opponentTeams = await _gameStatsServiceFacade.GetOpponentTeams(
                teamFilter.LeagueId,
                teamFilter.SeasonId,
                teamFilter.CompetitionId ?? EntityId.Empty,
                teamFilter.DivisionId ?? EntityId.Empty,
                teamFilter.ConferenceId ?? EntityId.Empty,
                teamFilter.TeamId);

            ILookup<uint, Model.Games.Team> teamsDictionary = opponentTeams.ToLookup(p => p.Id.Iid);
            EntityId[] opponentTeamsIdsSelected = teamsIds
                .Where(id => teamsDictionary.Contains(id))
                .Select(id => teamsDictionary[id].First().Id)
                .ToArray();

            if (!opponentTeamsIdsSelected.Any())
            {
                return null;
            }

            return new OpponentsFilterSelectionState
            {
                Team = teamFilter.Clone(),
                OpponentTeamsIds = opponentTeamsIdsSelected
            };
        }

        /// <summary>
        /// uint.Parse throws FormatException for a non-numeric Id and OverflowException for one
        /// outside uint's range, before any lookup runs.
        /// </summary>
        public Task<PrimaryDefendersFilterSelectionState?> ConvertToPrimaryDefendersFilter(DefensivePlayerFilterEntity player, TeamFilterSelectionState teamFilter)
        {
            return ConvertToPrimaryDefendersFilter(new[] { uint.Parse(player.Id) }, teamFilter);
        }

        /// <summary>
        /// Players are fetched with the team's Defensive flag as the final argument, the opposite
        /// of the ball-handler conversion, which passes its negation.
        /// </summary>
        private async Task<PrimaryDefendersFilterSelectionState?> ConvertToPrimaryDefendersFilter(uint[] playersIds, TeamFilterSelectionState teamFilter)
        {
            List<Model.Games.Player> allPlayers = await _dataProvider.GetPlayersWithStats(teamFilter.LeagueId,
                teamFilter.SeasonId, teamFilter.CompetitionId ?? EntityId.Empty, teamFilter.TeamId, teamFilter.Defensive);

            ILookup<uint, Model.Games.Player> playersDictionary = allPlayers.ToLookup(p => p.Id.Iid);
            EntityId[] selectedPlayersIds = playersIds
                .Where(id => playersDictionary.Contains(id))
                .Select(id => playersDictionary[id].First().Id)
                .ToArray();

            if (!selectedPlayersIds.Any())
            {
                return null;
            }

            return new PrimaryDefendersFilterSelectionState
            {
                Team = teamFilter.Clone(),
                SelectedPlayersIds = selectedPlayersIds
            };
        }

        /// <summary>
        /// A local function shares the name mapping between Defenses and DoubleTraps. Only the
        /// non-empty list gets a sub-state; the other stays at its default.
        /// </summary>
        private DefenseHalfCourtSelectionState ConvertToDefenseHalfCourtFilter(GamesFilter sourceFilter)
        {
            FiltrationDefenseHalfCourt[] ConvertToFiltrationItems(IFilterEntity[] filterEntities)
            {
                return filterEntities.OfType<GenericFilterEntity>().Select(i => ConvertToFiltrationDefenseHalfCourt(i.Name)).ToArray();
            }

            DefenseHalfCourtSelectionState defenseHalfCourtFilter = new DefenseHalfCourtSelectionState();

            if (IsNotEmpty(sourceFilter.Defenses))
            {
                defenseHalfCourtFilter.Defense = new DefenseHalfCourtFilterSelectionState
                {
                    FiltrationItems = ConvertToFiltrationItems(sourceFilter.Defenses)
                };
            }

            if (IsNotEmpty(sourceFilter.DoubleTraps))
            {
                defenseHalfCourtFilter.DoubleTrap = new DefenseHalfCourtFilterSelectionState
                {
                    FiltrationItems = ConvertToFiltrationItems(sourceFilter.DoubleTraps)
                };
            }

            return defenseHalfCourtFilter;
        }

        /// <summary>
        /// Exact, case-sensitive match on the legacy display names. Any other text throws
        /// NotSupportedException, which propagates out of ConvertFiltersState.
        /// </summary>
        private FiltrationDefenseHalfCourt ConvertToFiltrationDefenseHalfCourt(string name)
        {
            switch (name)
            {
                case "vs. Zone":
                    return FiltrationDefenseHalfCourt.Zone;
                case "vs. Man":
                    return FiltrationDefenseHalfCourt.Man;
                case "vs. Press":
                    return FiltrationDefenseHalfCourt.Press;
                case "Hard Double":
                    return FiltrationDefenseHalfCourt.HardDouble;
                case "Trap":
                    return FiltrationDefenseHalfCourt.Trap;
                default:
                    throw new NotSupportedException(name + " is not supported");
            }
        }

        /// <summary>
        /// Entries that are not GenericFilterEntity are skipped; the names of the rest must match
        /// the switch below or the call throws.
        /// </summary>
        private OutOfBoundsTypesFilterSelectionState ConvertToOutOfBoundsFilter(IFilterEntity[] filterEntities)
        {
            return new OutOfBoundsTypesFilterSelectionState
            {
                FiltrationOutOfBoundsTypes = filterEntities.OfType<GenericFilterEntity>()
                    .Select(i => ConvertToFiltrationOutOfBoundsType(i.Name)).ToArray()
            };
        }

        /// <summary>
        /// Matching is exact and case-sensitive; an unknown name throws.
        /// </summary>
        private FiltrationOutOfBoundsType ConvertToFiltrationOutOfBoundsType(string name)
        {
            switch (name)
            {
                case "ATO":
                    return FiltrationOutOfBoundsType.ATO;
                case "EOB":
                    return FiltrationOutOfBoundsType.EOB;
                case "SOB":
                    return FiltrationOutOfBoundsType.SOB;
                default:
                    throw new NotSupportedException(name + " is not supported");
            }
        }

        /// <summary>
        /// Single-entity overload: wraps the period in a one-element array.
        /// </summary>
        public PeriodTimeFilterSelectionState ConvertToPeriodTimeFilter(PeriodFilterEntity filterEntity, TeamFilterSelectionState teamFilter)
        {
            return ConvertToPeriodTimeFilter(new[] { filterEntity }, teamFilter);
        }

        /// <summary>
        /// Math.Round uses round-half-to-even by default, so a Start of 2.5 becomes 2 and 3.5
        /// becomes 4 before the int cast. Each legacy entity yields one period definition, in input
        /// order.
        /// </summary>
        private PeriodTimeFilterSelectionState ConvertToPeriodTimeFilter(PeriodFilterEntity[] filterEntities, TeamFilterSelectionState teamFilter)
        {
            return new PeriodTimeFilterSelectionState
            {
                Team = teamFilter.Clone(),
                PeriodTimeDefinitions = filterEntities.Select(e =>
                    new PeriodTimeDefinitionState
                    {
                        Period = e.Period,
                        SelectionStart = (int)Math.Round(e.Start),
                        SelectionEnd = (int)Math.Round(e.End)
                    })
                .ToArray()
            };
        }

        /// <summary>
        /// Single-entity overload: wraps the spread in a one-element array.
        /// </summary>
        public SpreadFilterSelectionState ConvertToSpreadFilter(SpreadFilterEntity filterEntity, TeamFilterSelectionState teamFilter)
        {
            return ConvertToSpreadFilter(new[] { filterEntity }, teamFilter);
        }

        /// <summary>
        /// Only the first entity is used, and First throws on an empty array. ConvertFiltersState
        /// guards this with IsNotEmpty, and the public overload always passes one element. Bounds
        /// are rounded half-to-even, and Exclude maps to IsExcluded.
        /// </summary>
        private SpreadFilterSelectionState ConvertToSpreadFilter(SpreadFilterEntity[] filterEntities, TeamFilterSelectionState teamFilter)
        {
            SpreadFilterEntity e = filterEntities.First();

            return new SpreadFilterSelectionState
            {
                SelectionStart = (int)Math.Round(e.Start),
                SelectionEnd = (int)Math.Round(e.End),
                IsExcluded = e.Exclude
            };
        }

        /// <summary>
        /// Maps author ids to usernames using all authors from the data provider. The HashSet makes
        /// each membership test constant-time. Output order follows the provider's author list, not
        /// the requested ids. Returns null when no id matches.
        /// </summary>
        private async Task<TagAuthorsFilterSelectionState?> ConvertToTagAuthorsFilter(uint[] tagAuthorsIds)
        {
            IReadOnlyCollection<Model.User> authors = await _dataProvider.GetTagAuthors();
            HashSet<uint> tagAuthorsIdsSet = tagAuthorsIds.ToHashSet();
            string[] tagAuthorsUsernames = authors.Where(author => tagAuthorsIdsSet.Contains(author.Id.Iid)).Select(author => author.Username).ToArray();

            if (!tagAuthorsUsernames.Any())
            {
                return null;
            }

            return new TagAuthorsFilterSelectionState { UserNames = tagAuthorsUsernames };
        }

        /// <summary>
        /// Builds a filter expression under the "play" key from the single play type's numeric
        /// value, with the entity's own name as the summary.
        /// </summary>
        public GenericFilterSelectionState ConvertToGenericFilterState(PlayTypeEntity playTypeEntity)
        {
            int[] filterValues = [(int)playTypeEntity.PlayType];
            return new GenericFilterSelectionState
            {
                Summary = playTypeEntity.Name,
                FilterString = DataFilterStringExpression.Build("play", filterValues)
            };
        }

        /// <summary>
        /// Values are taken in the composite's order. The summary joins each type's API enum name
        /// with ", ", so two play types give "first, second" in that order, matching the order of
        /// the values.
        /// </summary>
        public GenericFilterSelectionState ConvertToGenericFilterState(CompositePlayTypeEntity compositePlayTypeEntity)
        {
            int[] filterValues = compositePlayTypeEntity.PlayTypes.Cast<int>().ToArray();
            string[] filterNames = compositePlayTypeEntity.PlayTypes.Select(pt => pt.GetApiEnumName()).ToArray();

            return new GenericFilterSelectionState
            {
                Summary = string.Join(", ", filterNames),
                FilterString = DataFilterStringExpression.Build("play", filterValues)
            };
        }

        /// <summary>
        /// Passes the legacy name and filter string through unchanged.
        /// </summary>
        public GenericFilterSelectionState ConvertToGenericFilterState(GenericFilterEntity genericFilterEntity)
        {
            return new GenericFilterSelectionState
            {
                Summary = genericFilterEntity.Name,
                FilterString = genericFilterEntity.FilterString
            };
        }

        /// <summary>
        /// Awaits the tag cache's customer-tag load for the current user's team, keyed with this
        /// type, and discards the result. The returned state carries only the legacy tag's name as
        /// its Text.
        /// </summary>
        public async Task<CustomerTagState> ConvertToCustomerTagFilter(Model.Legacy.DataFilters.Persistance.Tag customerTagEntity,
            TeamFilterSelectionState teamFilter)
        {
            EntityId teamId = _authenticationService.CurrentUser.TeamId;
            await _tagsCache.GetCustomerTags(GetType(), teamId);

            CustomerTagState customerTagState = new CustomerTagState
            {
                Filter = new CustomerTagDataState
                {
                    Text = customerTagEntity.Name
                }
            };

            return customerTagState;
        }

        /// <summary>
        /// Exact legacy names map to drive directions; anything else throws NotSupportedException.
        /// </summary>
        private FiltrationDriveDirection ConvertToFiltrationDriveDirection(string name)
        {
            switch (name)
            {
                case "Drive Left":
                    return FiltrationDriveDirection.DrivesLeft;
                case "Drive Right":
                    return FiltrationDriveDirection.DrivesRight;
                case "Drive Straight":
                    return FiltrationDriveDirection.DrivesStraight;
                default:
                    throw new NotSupportedException(name + " is not supported");
            }
        }

        /// <summary>
        /// Only the two legacy post-up names are accepted; any other name throws.
        /// </summary>
        private FiltrationPostUp ConvertToFiltrationPostUp(string name)
        {
            switch (name)
            {
                case "Drive Middle":
                    return FiltrationPostUp.DriveMiddle;
                case "Drive Baseline":
                    return FiltrationPostUp.DriveBaseline;
                default:
                    throw new NotSupportedException(name + " is not supported");
            }
        }

        /// <summary>
        /// Each accepted legacy name maps to one after-pass value; unknown names throw
        /// NotSupportedException.
        /// </summary>
        private FiltrationAfterPass ConvertToFiltrationAfterPass(string name)
        {
            switch (name)
            {
                case "Cut":
                    return FiltrationAfterPass.Cut;
                case "Spot Up":
                    return FiltrationAfterPass.SpotUp;
                case "Slips":
                    return FiltrationAfterPass.Slips;
                case "Rolls":
                    return FiltrationAfterPass.Rolls;
                case "Pick":
                    return FiltrationAfterPass.Pops;
                default:
                    throw new NotSupportedException(name + " is not supported");
            }
        }

        /// <summary>
        /// Finds the season in the league by Iid. If no season matches, it yields EntityId.Empty
        /// instead of throwing, and later lookups then run with that empty season.
        /// </summary>
        private async Task<EntityId> GetSeasonId(EntityId leagueId, uint seasonId)
        {
            return (await _dataProvider.GetSeasons(leagueId)).FirstOrDefault(s => s.Id.Iid == seasonId)?.Id ?? EntityId.Empty;
        }

        /// <summary>
        /// Competition.All is always a candidate, and leagues for which IsNbaId is true also get
        /// RegularPlusPlayoffs. Both are prepended, so the order is RegularPlusPlayoffs, All, then
        /// the fetched competitions. FirstOrDefault therefore prefers these pseudo-competitions
        /// when an Iid collides with a fetched one. No match gives EntityId.Empty.
        /// </summary>
        private async Task<EntityId> GetCompetitionId(EntityId leagueId, uint competitionId)
        {
            IEnumerable<Competition> competitions = (await _dataProvider.GetCompetitions(leagueId)).Prepend(Competition.All);
            if (leagueId.IsNbaId())
            {
                competitions = competitions.Prepend(Competition.RegularPlusPlayoffs);
            }

            return competitions.FirstOrDefault(c => c.Id.Iid == competitionId)?.Id ?? EntityId.Empty;
        }

        /// <summary>
        /// An empty team short-circuits to null without calling the service. A team that isn't
        /// found, or one without a division, also gives null.
        /// </summary>
        private async Task<EntityId?> GetTeamDivisionId(EntityId teamId)
        {
            if (teamId == EntityId.Empty)
            {
                return null;
            }

            Model.Games.Team? teamInfo = await _dataProvider.GetTeam(teamId);
            return teamInfo?.Division?.Id;
        }

        /// <summary>
        /// An empty identifier maps to EntityId.Empty. A non-empty identifier must carry a
        /// non-empty Id string, or an ArgumentException is thrown and aborts the team conversion.
        /// </summary>
        private EntityId ConvertToEntityId(Identifier identifier)
        {
            if (identifier.IsEmpty)
            {
                return EntityId.Empty;
            }

            if (!string.IsNullOrEmpty(identifier.Id))
            {
                return new EntityId(identifier.Id, identifier.Iid);
            }

            throw new ArgumentException("Identifier can't have null or empty Id.", nameof(identifier));
        }

        /// <summary>
        /// Treats null and zero-count collections alike. Every legacy list above passes through
        /// here, so a missing legacy field never throws.
        /// </summary>
        private bool IsNotEmpty<T>(IReadOnlyCollection<T> collection)
        {
            if (collection == null)
            {
                return false;
            }

            return collection.Count > 0;
        }
    }
}
