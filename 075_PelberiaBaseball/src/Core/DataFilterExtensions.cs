/*
 * Extension helpers that turn a DataFilter into display text for the screen and for PDFs, name
 * data panel reports and playlists, map a video view context to a game type, and keep IsSelected
 * flags in step with a reactive selection list. The summary methods each pick a per-group
 * formatter and pass it to BuildSummary. BuildSummary treats the first two facet groups as the
 * player part and applies the formatter only to the rest. Velocity text goes through
 * LocalizeVelocity only when the localization service measures in km/h. That service is looked up
 * through the Splat locator rather than injected.
 */
using System.Globalization;
using ReactiveUI;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Resources.Core;
using Splat;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;
using System;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;
using DataFilter = Pelberia.Baseball.Model.DataFilters.DataFilter;

namespace Pelberia.Baseball.Core
{
    public static partial class DataFilterExtensions
    {
        /// <summary>
        /// Resolved from the Splat locator on every access, not cached; the null-forgiving operator
        /// assumes a service is registered before any method here runs.
        /// </summary>
        static ILocalizationService Localization => Locator.Current.GetService<ILocalizationService>()!;
        public static string GetVelocitySummary(this DataFilter dataFilter)
        {
            // Velocity filters are rewritten only when the user measures in km/h (the model names
            // them in mph); otherwise the filter's own summary is used.
            return Localization.MeasureVelocity.Equals(MeasureVelocity.KPH) ? dataFilter.SummaryWithVelocityConverted() : dataFilter.Summary;
        }

        /// <summary>
        /// Uses the same unit choice as GetVelocitySummary, but the unconverted path also swaps in
        /// PdfSummary for multiple-player and games groups instead of using Summary.
        /// </summary>
        public static string GetPdfFilterSummary(this DataFilter dataFilter)
        {
            return Localization.MeasureVelocity.Equals(MeasureVelocity.KPH) ? dataFilter.PdfSummaryWithVelocityConverted() : dataFilter.GetPdfSummary();
        }

        static string GetPdfSummary(this DataFilter dataFilter)
        {
            return BuildSummary(dataFilter, f => f switch
            {
                MultiplePlayersFilter mpf => mpf.PdfSummary,
                GamesFilter gf => gf.PdfSummary,
                _ => f.Summary,
            });
        }

        static string PdfSummaryWithVelocityConverted(this DataFilter dataFilter)
        {
            // Switch arms are tried in order, so a group that implements IVelocityDataFilter gets
            // its converted range text even if it is also one of the PDF-specific filter types.
            return BuildSummary(dataFilter, f => f switch
            {
                IVelocityDataFilter vf => vf.SummaryPrefix + ": " + LocalizeVelocity(vf),
                MultiplePlayersFilter mpf => mpf.PdfSummary,
                GamesFilter gf => gf.PdfSummary,
                _ => f.Summary,
            });
        }

        internal static string SummaryWithVelocityConverted(this DataFilter dataFilter)
        {
            // In the screen variant, only velocity groups are rewritten, as SummaryPrefix, a colon
            // and the LocalizeVelocity text; every other group keeps its Summary.
            return BuildSummary(dataFilter, f => f switch
            {
                IVelocityDataFilter vf => vf.SummaryPrefix + ": " + LocalizeVelocity(vf),
                _ => f.Summary,
            });
        }

        /// <summary>
        /// otherFacetSelector is applied only to groups after the second, so the player part never
        /// gets PDF or velocity formatting.
        /// </summary>
        static string BuildSummary(DataFilter dataFilter, Func<IFilterFacetGroup<IMultiGameAtBatEvent>, string> otherFacetSelector)
        {
            // The first two facet groups form the players part; empty groups are dropped before
            // joining, so a single non-empty group yields its summary with no separator.
            string playersSummary = String.Join(DataFilterResources.NamePlayerSeparator, dataFilter.FacetGroups.Take(2).Where(f => !f.IsEmpty).Select(f => f.Summary));
            string otherFilters = String.Join(DataFilterResources.Delimiter, dataFilter.FacetGroups.Skip(2).Where(f => !f.IsEmpty).Select(otherFacetSelector));
            // The two parts are always joined by one space, even when either part is empty.
            return playersSummary + " " + otherFilters;
        }

        /// <summary>
        /// The filter's ranges ("min-max", as the model names them in mph) in the current velocity unit;
        /// a pitch type filter's ranges in its groups' summaries (e.g. "All 140-150").
        /// </summary>
        public static string LocalizeVelocity(this IVelocityDataFilter velocityFilter)
        {
            // Formats a range facet as converted minimum, a hyphen, then converted maximum.
            static string Range(RangeFilterFacet<double> f) => $"{Localization.GetVelocityInCurrentUnit(f.Minimum, true)}-{Localization.GetVelocityInCurrentUnit(f.Maximum, true)}";
            // For a composite filter, each non-empty group keeps its own summary, and every range
            // facet's Name inside it is replaced by the converted range. For example, a group
            // summary containing a facet named "87-93" has that text swapped for the Range output.
            // The groups are then joined with commas.
            if (velocityFilter is ICompositeFilterFacetGroup<IMultiGameAtBatEvent> composite)
                return string.Join(", ", composite.FacetGroups.Where(g => !g.IsEmpty).Select(g => g.AllFacets.OfType<RangeFilterFacet<double>>()
                    .Aggregate(g.Summary, (s, f) => s.Replace(f.Name, Range(f)))));
            // On the non-composite path, every range facet becomes one converted range. ranges is
            // null only when the filter is not a facet group, which falls back to ShortSummary; a
            // group with no range facets gives an empty string.
            var ranges = (velocityFilter as IFilterFacetGroup<IMultiGameAtBatEvent>)?.AllFacets
                .OfType<RangeFilterFacet<double>>()
                .Select(Range)
                .ToArray();
            return ranges is null ? velocityFilter.ShortSummary : string.Join(", ", ranges);
        }

        public static string GetReportName(this DataPanelReports reportName)
        {
            // The reports keep the resource names of their earlier names (Count is MatchupsCount,
            // PitchSummary is LeftRightSplits, ...). Names come from the invariant culture so they stay the same in every language; a
            // missing resource falls back to its key.
            string rname(string key) => Master.ResourceManager.GetString(key, CultureInfo.InvariantCulture) ?? key;

            // Enum values not listed here fall back to the member's own name.
            return reportName switch
            {
                DataPanelReports.None => rname(nameof(Master.None)),
                DataPanelReports.Count => rname(nameof(Master.MatchupsCount)),
                DataPanelReports.PlateAppearance => rname(nameof(Master.MatchupsBipResult)),
                DataPanelReports.Averages => rname(nameof(Master.AveragesReport)),
                DataPanelReports.PickoffAttempt => rname(nameof(Master.Pickoffs)),
                DataPanelReports.Pitch => rname(nameof(Master.SynergyPitcherAttributes)),
                DataPanelReports.HittingApproach => rname(nameof(Master.SynergyHitterAttributes)),
                DataPanelReports.PlateDiscipline => rname(nameof(Master.PitchTypesPitchResult)),
                DataPanelReports.BallInPlay => rname(nameof(Master.PitchTypesBipResult)),
                DataPanelReports.Fielding => rname(nameof(Master.FieldingReport)),
                DataPanelReports.Throwing => rname(nameof(Master.ThrowingReport)),
                DataPanelReports.Baserunning => rname(nameof(Master.StolenBases)),
                DataPanelReports.BuntAttempts => rname(nameof(Master.Bunts)),
                DataPanelReports.BasicStats => rname(nameof(Master.BasicStatsReport)),
                DataPanelReports.PitchSummary => rname(nameof(Master.LeftRightSplits)),
                _ => reportName.ToString(),
            };
        }

        public static Tuple<EntityId, EntityId, EntityId, EntityId> GetSearchCriteria(this DataFilter? dataFilter)
        {
            // && binds tighter than ||, so the empty tuple is returned for a null filter or for
            // one where both the filter and its main player filter are empty. Otherwise the main
            // player filter's ids are returned, even if that filter alone is empty.
            if (dataFilter is null || dataFilter.IsEmpty && dataFilter.MainPlayerFilter.IsEmpty)
            {
                return new Tuple<EntityId, EntityId, EntityId, EntityId>(EntityId.Empty, EntityId.Empty,
                    EntityId.Empty, EntityId.Empty);
            }
            var filter = dataFilter.MainPlayerFilter;
            // The tuple order is league, season, team, player.
            return new Tuple<EntityId, EntityId, EntityId, EntityId>(filter.LeagueId, filter.SeasonId,
                filter.TeamId, filter.PlayerId);
        }

        public static string GetPlaylistName(this DataFilter? dataFilter)
        {
            if (dataFilter is null || dataFilter.IsEmpty)
                return string.Empty;

            if (dataFilter.PlayerSeasonsFilter.Selected.Any())
            {
                // Only the first selected player season names the playlist: its season's Iid, the
                // resource separator, then the main player's short summary. A null first entry
                // leaves the season part empty.
                var playerSeasonId = dataFilter.PlayerSeasonsFilter.Selected.FirstOrDefault();
                var seasonName = playerSeasonId?.Season.Iid.ToString() ?? string.Empty;
                return $"{seasonName}{Master.HyphensWithSpaceBothSign}{dataFilter.MainPlayerFilter.ShortSummary}";
            }

            return dataFilter.MainPlayerFilter.ShortSummary;
        }

        public static string GetPlaylistName(this Game? game, ILocalizationService? localizationService = null)
        {
            if (game is null)
                return string.Empty;

            // Use the provided localization service so titles follow the app-language override;
            // fall back to the DI resolver for callers that don't have one in scope.
            var dateDisplay = (localizationService ?? Localization).GetCustomLongDate(game.Date);
            // The format is date, a hyphen, away team, the localized Vs text, then home team. A
            // missing team or team name shows as "-", and a null date as empty text.
            return $"{dateDisplay ?? string.Empty} - {game.AwayTeam?.Team?.Name ?? "-"} {Master.Vs} {game.HomeTeam?.Team?.Name ?? "-"}";
        }

        public static void UpdateIsSelectedWhenChanged<T>(this ReactiveList<T> selectedItems, IDisposableModelParent parent, IReadOnlyReactiveList<T> list)
            where T : ISelectableModel
        {
            // The subscription lives until the parent model is disposed, through DisposeWithModel.
            selectedItems.Changed.Subscribe(a =>
            {
                // Reset carries no items, so every item in the whole list is cleared; items still
                // selected are then marked again.
                if (a.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
                {
                    list.DoNow(d => d.IsSelected = false);
                    selectedItems.DoNow(d => d.IsSelected = true);
                }

                // Add and Remove carry their items, so only those items are updated; other actions
                // such as Replace or Move change no flags.
                if (a.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                    a.NewItems.Cast<T>().DoNow(d => d.IsSelected = true);

                if (a.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
                    a.OldItems.Cast<T>().DoNow(d => d.IsSelected = false);
            }).DisposeWithModel(parent);
        }

        /// <summary>
        /// Convert a <see cref="VideoViewContext"/> to the appropriate <see cref="GameType"/>.
        /// </summary>
        public static GameType GetGameType(this VideoViewContext viewContext) => viewContext.Mode switch
        {
            VideoViewContextMode.SingleGame => GameType.SingleGame,
            VideoViewContextMode.Practice => GameType.PracticeGame,
            VideoViewContextMode.MultiGame => GameType.MultiGame,
            VideoViewContextMode.MultiPractice => GameType.MultiPractice,
            VideoViewContextMode.Reports => GameType.MultiGame,
            _ => throw new ArgumentOutOfRangeException(nameof(viewContext)),
        };
    }
}
