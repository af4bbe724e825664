using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using static Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.MultiGame.VisualFilters;
using Pelberia.Infrastructure.Telemetry;
using Pelberia.Filtering;
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Persistance;
using BatArmFilter = Pelberia.Baseball.Model.MultiGame.VisualFilters.BatArmFilter;
using PitchResultFilter = Pelberia.Baseball.Model.MultiGame.VisualFilters.PitchResultFilter;
using PitchSequenceFilter = Pelberia.Baseball.Model.MultiGame.VisualFilters.PitchSequenceFilter;
using PitchResult = Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult;

namespace Pelberia.Baseball.Core.Services.Telemetry
{
    public static class MultiEntityTelemetryHelper
    {
        /// <summary>
        /// Maps each child filter menu item to its parent group, for example BatterStride to
        /// Batters. It is built once by BuildFilterParentMenuItems when the class is first used.
        /// Parent items are not keys, so looking one up falls through to the other branches of
        /// MapFilterActivityName.
        /// </summary>
        private static readonly Dictionary<DataFilterMenuItem, DataFilterMenuItem> FilterParentMenuItems = BuildFilterParentMenuItems();
        /// <summary>
        /// This value and TableFilterClearContext are both "clear", so a receiver cannot tell a
        /// chart-area clear from a table-filter clear by this string alone.
        /// </summary>
        public const string ChartAreaSelectionClearContext = "clear";
        public const string TableFilterSetContext = "set";
        public const string TableFilterClearContext = "clear";
        public const string TableFilterEditContext = "edit";

        /// <summary>
        /// Every tracking entry point here and SyncSearchResultCounts return early unless the mode
        /// is one of these three, so any other mode produces no telemetry.
        /// </summary>
        public static bool IsMultiEntityMode(DataFilterMode mode)
        {
            return mode is DataFilterMode.MultiGame 
                or DataFilterMode.Reports 
                or DataFilterMode.MultiPractice;
        }

        /// <summary>
        /// True for any player menu item, or for a season-scoped player filter whatever menu item
        /// it came from.
        /// </summary>
        public static bool IsSearchConfirmation(DataFilterMenuItem menuItem, IDataFilter filter)
        {
            return menuItem.IsPlayerMenu() || filter is PlayerSeasonsFilter;
        }

        /// <summary>
        /// Gives null for any mode outside the three multi-entity modes. TrackFilterNameAction and
        /// TrackTabAction gate on the mode first, but the context builders further down do not, so
        /// their Feature and ViewArea can be null.
        /// </summary>
        public static string? MapViewArea(DataFilterMode mode)
        {
            return mode switch
            {
                DataFilterMode.MultiGame => "MultiGame",
                DataFilterMode.Reports => "Reports",
                DataFilterMode.MultiPractice => "MultiPractice",
                _ => null
            };
        }

        /// <summary>
        /// All three multi-entity modes share one activity name, and only the description below
        /// tells them apart. Other modes give null.
        /// </summary>
        public static string? MapSearchLoadedActivity(DataFilterMode mode)
        {
            return mode switch
            {
                DataFilterMode.MultiGame => "searchLoaded",
                DataFilterMode.Reports => "searchLoaded",
                DataFilterMode.MultiPractice => "searchLoaded",
                _ => null
            };
        }

        /// <summary>
        /// Unlike the two mappings above, this one never returns null and falls back to a generic
        /// description.
        /// </summary>
        public static string MapSearchLoadedDescription(DataFilterMode mode)
        {
            return mode switch
            {
                DataFilterMode.MultiGame => "Multi-game search loaded",
                DataFilterMode.Reports => "Reports search loaded",
                DataFilterMode.MultiPractice => "Multi-practice search loaded",
                _ => "Search loaded"
            };
        }

        /// <summary>
        /// Returns localized resource text rather than a fixed literal, so the same player type can
        /// be reported with different text under another resource culture. Unlisted types give an
        /// empty string.
        /// </summary>
        public static string MapSearchPlayerType(PlayerFilterType playerType)
        {
            return playerType switch
            {
                PlayerFilterType.Pitchers => Resources.Core.DataFilter.Pitchers,
                PlayerFilterType.Batters => Resources.Core.DataFilter.Batters,
                PlayerFilterType.Fielders => Resources.Core.DataFilter.Fielders,
                PlayerFilterType.BaseRunners => Resources.Core.DataFilter.BaseRunners,
                PlayerFilterType.Catchers => Resources.Core.DataFilter.Catchers,
                _ => string.Empty
            };
        }

        /// <summary>
        /// Picks the singular only for exactly 1. So 0 gives "0 seasons", 3 gives "3 seasons", and
        /// a negative count is formatted as it is.
        /// </summary>
        public static string FormatSeasonCount(int count)
        {
            return count == 1 ? "1 season" : $"{count} seasons";
        }

        public static string FormatTabCount(int count)
        {
            return count == 1 ? "1 tab" : $"{count} tabs";
        }

        /// <summary>
        /// The item with no filter and the Home, Away, Single and Double items never produce
        /// filter-name telemetry, and every other item does.
        /// </summary>
        public static bool ShouldTrackFilterMenuItem(DataFilterMenuItem menuItem)
        {
            if (menuItem == DataFilterMenuItem.NoFilter)
            {
                return false;
            }

            if (menuItem is DataFilterMenuItem.Home or DataFilterMenuItem.Away
                or DataFilterMenuItem.Single or DataFilterMenuItem.Double)
            {
                return false;
            }

            return true;
        }

        public static string MapFilterMenuItemName(DataFilterMenuItem menuItem)
        {
            // The enum member name is the resource key. GetString returns null for a missing key,
            // and the null check below then falls back to the raw enum name instead of reporting
            // nothing.
            string resourceValue = Resources.Core.DataFilter.ResourceManager.GetString(menuItem.ToString());
            return string.IsNullOrWhiteSpace(resourceValue) ? menuItem.ToString() : resourceValue;
        }

        /// <summary>
        /// Builds a dot-separated activity name. A child listed in FilterParentMenuItems gets
        /// "filter.parent.child". For example PitchTypeSpinRate under PitchTypeVelocity gives
        /// "filter.pitchtypevelocity.spinrate" when that parent is not a player menu. A player menu
        /// item without a parent entry uses its player filter type. A few items have fixed names,
        /// and anything else uses its own normalized name.
        /// </summary>
        public static string MapFilterActivityName(DataFilterMenuItem menuItem)
        {
            if (FilterParentMenuItems.TryGetValue(menuItem, out DataFilterMenuItem parentMenuItem))
            {
                return string.Join('.',
                [
                    "filter",
                    MapFilterParentSegment(parentMenuItem),
                    MapFilterChildSegment(parentMenuItem, menuItem)
                ]);
            }

            // Player menu items are named after their player filter type and not their own enum
            // name, so every item sharing a type reports the same activity name.
            if (menuItem.IsPlayerMenu())
            {
                return $"filter.{NormalizeFilterSegment(menuItem.GetPlayerFilterType().ToString())}";
            }

            // InZone itself reports "filter.pitchzone", but its children still get "inzone" as
            // their parent segment through the branch above. For example PitchExecution becomes
            // "filter.inzone.pitchexecution".
            return menuItem switch
            {
                DataFilterMenuItem.InZone => "filter.pitchzone",
                DataFilterMenuItem.ByPosition => "filter.hitterposition",
                _ => $"filter.{NormalizeFilterSegment(menuItem.ToString())}"
            };
        }

        /// <summary>
        /// Player menu parents take the name of their player filter type, and the rest take their
        /// enum name. Both are normalized the same way.
        /// </summary>
        private static string MapFilterParentSegment(DataFilterMenuItem parentMenuItem)
        {
            if (parentMenuItem.IsPlayerMenu())
            {
                return NormalizeFilterSegment(parentMenuItem.GetPlayerFilterType().ToString());
            }

            return NormalizeFilterSegment(parentMenuItem.ToString());
        }

        /// <summary>
        /// Strips a redundant parent prefix from the child's enum name so the segment is not
        /// repeated. Only the first matching rule applies. For a non-player parent Games,
        /// GameStartDate does not start with "Games" but does start with "Game", so it becomes
        /// "StartDate" and then "startdate". The singular rule is tried only for non-player
        /// parents.
        /// </summary>
        private static string MapFilterChildSegment(DataFilterMenuItem parentMenuItem, DataFilterMenuItem childMenuItem)
        {
            var parentName = parentMenuItem.ToString();
            var childName = childMenuItem.ToString();

            if (parentMenuItem.IsPlayerMenu())
            {
                var prefix = parentMenuItem.GetPlayerFilterType().ToString();
                // For a player menu parent only the player-filter-type name is stripped. A child
                // whose name uses the singular form of that type is left whole.
                if (childName.StartsWith(prefix, StringComparison.Ordinal))
                {
                    childName = childName[prefix.Length..];
                }
            }
            else if (childName.StartsWith(parentName, StringComparison.Ordinal))
            {
                childName = childName[parentName.Length..];
            }
            else if (parentName.EndsWith("s", StringComparison.Ordinal)
                     && parentName.Length > 1
                     && childName.StartsWith(parentName[..^1], StringComparison.Ordinal))
            {
                childName = childName[(parentName.Length - 1)..];
            }
            else if (parentName.StartsWith("PitchType", StringComparison.Ordinal)
                     && childName.StartsWith("PitchType", StringComparison.Ordinal))
            {
                childName = childName["PitchType".Length..];
            }

            return NormalizeFilterSegment(childName);
        }

        /// <summary>
        /// Null or whitespace input becomes an empty string. Otherwise slashes become underscores,
        /// spaces are removed and the result is lower-cased with the invariant culture. For example
        /// "Pop Time/Arm" becomes "poptime_arm".
        /// </summary>
        private static string NormalizeFilterSegment(string segment)
        {
            if (string.IsNullOrWhiteSpace(segment))
            {
                return string.Empty;
            }

            return segment
                .Replace("/", "_")
                .Replace(" ", string.Empty)
                .ToLowerInvariant();
        }

        /// <summary>
        /// The groups list every child under its parent. The loop below flattens them into a
        /// child-to-parent lookup.
        /// </summary>
        private static Dictionary<DataFilterMenuItem, DataFilterMenuItem> BuildFilterParentMenuItems()
        {
            var groups = new (DataFilterMenuItem Parent, DataFilterMenuItem[] Children)[]
            {
                (DataFilterMenuItem.Pitchers,
                [
                    DataFilterMenuItem.PitcherPitchDelivery,
                    DataFilterMenuItem.PitcherMoundPosition,
                    DataFilterMenuItem.PitcherLegKick,
                    DataFilterMenuItem.PitcherArmReleaseAngle
                ]),
                (DataFilterMenuItem.Batters,
                [
                    DataFilterMenuItem.BatterHands,
                    DataFilterMenuItem.BatterStride,
                    DataFilterMenuItem.BatterLegKick,
                    DataFilterMenuItem.BatterSwingType,
                    DataFilterMenuItem.BatterExitVelocity,
                    DataFilterMenuItem.BatterLaunchAngle,
                    DataFilterMenuItem.BatterDirection,
                    DataFilterMenuItem.BatterHitSpinRate,
                    DataFilterMenuItem.BatterBearing,
                    DataFilterMenuItem.BatterEstimatedHitDistance,
                    DataFilterMenuItem.BatterLastTrackedDistance,
                    DataFilterMenuItem.BatterHangTime,
                    DataFilterMenuItem.BatterSwingResult
                ]),
                (DataFilterMenuItem.Catchers,
                [
                    DataFilterMenuItem.CatcherBlocks,
                    DataFilterMenuItem.CatcherThrows,
                    DataFilterMenuItem.CatcherPopTime
                ]),
                (DataFilterMenuItem.Fielders,
                [
                    DataFilterMenuItem.FielderPosition,
                    DataFilterMenuItem.FielderTouchOrder,
                    DataFilterMenuItem.PreviousFielder,
                    DataFilterMenuItem.NextFielder,
                    DataFilterMenuItem.FielderFieldingType,
                    DataFilterMenuItem.FielderFieldingDirection,
                    DataFilterMenuItem.FielderFieldingExtraEffort,
                    DataFilterMenuItem.FielderThrowType,
                    DataFilterMenuItem.FielderThrowToBase,
                    DataFilterMenuItem.FielderThrowAccuracy
                ]),
                (DataFilterMenuItem.BaseRunners,
                [
                    DataFilterMenuItem.StartBaserunnerLocation,
                    DataFilterMenuItem.EndBaserunnerLocation
                ]),
                (DataFilterMenuItem.Games,
                [
                    DataFilterMenuItem.GameStartDate,
                    DataFilterMenuItem.GameEndDate,
                    DataFilterMenuItem.PreviousGames,
                    DataFilterMenuItem.PreviousAtBats,
                    DataFilterMenuItem.GameDayOfTheWeek,
                    DataFilterMenuItem.GameType,
                    DataFilterMenuItem.Conference,
                    DataFilterMenuItem.Division,
                    DataFilterMenuItem.Labels
                ]),
                (DataFilterMenuItem.PitchTypeVelocity,
                [
                    DataFilterMenuItem.PitchTypeSpinRate,
                    DataFilterMenuItem.PitchTypeExtensionFeet,
                    DataFilterMenuItem.PitchTypeTilt,
                    DataFilterMenuItem.PitchTypeEffectiveVelocity,
                    DataFilterMenuItem.PitchTypeHorizontalBreak,
                    DataFilterMenuItem.PitchTypeVerticalBreak,
                    DataFilterMenuItem.PitchTypeInducedVerticalBreak,
                    DataFilterMenuItem.PitchTypeVerticalReleaseAngle,
                    DataFilterMenuItem.PitchTypeHorizontalReleaseAngle,
                    DataFilterMenuItem.PitchTypeSpinAxis,
                    DataFilterMenuItem.PitchTypeVerticalApproachAngle,
                    DataFilterMenuItem.PitchTypeHorizontalApproachAngle,
                    DataFilterMenuItem.PitchTypeReleaseHeight,
                    DataFilterMenuItem.PitchTypeReleaseSide,
                    DataFilterMenuItem.PitchTypeHomePlateSpeed,
                    DataFilterMenuItem.PitchTypeTimeToHomePlate
                ]),
                (DataFilterMenuItem.InZone,
                [
                    DataFilterMenuItem.PitchExecution,
                    DataFilterMenuItem.IntendedPitchZone
                ]),
            };

            var result = new Dictionary<DataFilterMenuItem, DataFilterMenuItem>();
            foreach (var (parent, children) in groups)
            {
                foreach (var child in children)
                {
                    // Assigning through the indexer instead of calling Add means a child listed
                    // under two parents does not throw. The group listed later wins.
                    result[child] = parent;
                }
            }

            return result;
        }

        /// <summary>
        /// Unchanged input returns null, which TrackFilterNameAction treats as nothing to report.
        /// An emptied filter gives "clear". Otherwise the result depends on where the edit started,
        /// so (wasEmpty true, isEmpty false, changed true) gives "set" and (false, false, true)
        /// gives "edit".
        /// </summary>
        public static string? ResolveFilterAction(bool wasEmptyAtEditStart, bool isEmpty, bool isChanged)
        {
            if (!isChanged)
            {
                return null;
            }

            if (isEmpty)
            {
                return ChartAreaSelectionClearContext;
            }

            return wasEmptyAtEditStart ? TableFilterSetContext : TableFilterEditContext;
        }

        public static void TrackFilterNameAction(DataFilterMode mode, DataFilterMenuItem menuItem, string? filterAction)
        {
            // The bridge's suppression flag is checked first, so a suppressed period drops the
            // event whatever the mode or item. A null or blank action, such as the result of
            // ResolveFilterAction for an unchanged filter, is also dropped.
            if (MultiEntityTelemetryBridge.IsFilterTelemetrySuppressed
                || !IsMultiEntityMode(mode)
                || string.IsNullOrWhiteSpace(filterAction)
                || !ShouldTrackFilterMenuItem(menuItem))
            {
                return;
            }

            // The mode gate above guarantees MapViewArea returns a non-null area here.
            MultiEntityTelemetryBridge.TrackFilterNameAction(
                MapViewArea(mode),
                MapFilterActivityName(menuItem),
                filterAction);
        }

        /// <summary>
        /// Chart types not listed fall back to their enum name as it is, without lower-casing.
        /// </summary>
        public static string MapChartViewType(ZoneSprayChartType chartType)
        {
            return chartType switch
            {
                ZoneSprayChartType.PitchOnly => "pitch only",
                ZoneSprayChartType.SprayOnly => "stadium only",
                ZoneSprayChartType.EqualPitchSpray => "pitch+stadium",
                ZoneSprayChartType.EqualSprayInfieldSpray => "stadium & stadium",
                _ => chartType.ToString()
            };
        }

        /// <summary>
        /// When a facet is being selected, it is "set" if it is now the only selected facet in its
        /// group (a count of 1) and "edit" otherwise. When a facet is being deselected, it is
        /// "clear" if the group is now empty and "edit" if other facets remain. The count is read
        /// as including the facet just selected. The return type is nullable, but every path
        /// returns a value.
        /// </summary>
        public static string? ResolveVisualFilterAction(bool isFacetSelected, bool isFilterGroupEmpty, int selectedFacetCountInGroup)
        {
            if (isFacetSelected)
            {
                return selectedFacetCountInGroup == 1 ? TableFilterSetContext : TableFilterEditContext;
            }

            return isFilterGroupEmpty ? "clear" : TableFilterEditContext;
        }

        /// <summary>
        /// Only Zones and Efficiency carry extra detail: the zones display mode, or the name of the
        /// efficiency range set. Type reports just "type", and unlisted view types give null.
        /// </summary>
        public static string? MapPitchChartActionContext(
            ZoneSprayChartPitchViewType viewType,
            ZoneSprayDisplayMode displayMode,
            Model.MultiGame.VisualSettings.RangeSet? rangeSet)
        {
            return viewType switch
            {
                ZoneSprayChartPitchViewType.Zones => MapZonesDisplayModeContext(displayMode),
                ZoneSprayChartPitchViewType.Efficiency => MapEfficiencyRangeContext(rangeSet),
                ZoneSprayChartPitchViewType.Type => MapPitchChartViewTypeContext(viewType),
                _ => null
            };
        }

        public static string? MapPitchChartViewTypeContext(ZoneSprayChartPitchViewType viewType)
        {
            return viewType switch
            {
                ZoneSprayChartPitchViewType.Type => "type",
                ZoneSprayChartPitchViewType.Zones => "zones",
                ZoneSprayChartPitchViewType.Efficiency => "efficiency",
                _ => null
            };
        }

        /// <summary>
        /// Listed modes have fixed lower-case names. Any other mode falls back to "zones." plus its
        /// lower-cased enum name, so the prefix stays the same for new modes.
        /// </summary>
        public static string MapZonesDisplayModeContext(ZoneSprayDisplayMode displayMode)
        {
            return displayMode switch
            {
                ZoneSprayDisplayMode.Totals => "zones.total",
                ZoneSprayDisplayMode.Percentage => "zones.percentage",
                ZoneSprayDisplayMode.AVG => "zones.avg",
                ZoneSprayDisplayMode.OBP => "zones.obp",
                ZoneSprayDisplayMode.SLG => "zones.slg",
                ZoneSprayDisplayMode.OPS => "zones.ops",
                _ => $"zones.{displayMode.ToString().ToLowerInvariant()}"
            };
        }

        /// <summary>
        /// A null range set or a blank name gives null. Otherwise only spaces are removed and case
        /// is kept, so a set named "High Low" gives "efficiency.HighLow".
        /// </summary>
        public static string? MapEfficiencyRangeContext(Model.MultiGame.VisualSettings.RangeSet? rangeSet)
        {
            if (string.IsNullOrWhiteSpace(rangeSet?.Name))
            {
                return null;
            }

            return $"efficiency.{NormalizeRangeSetName(rangeSet.Name)}";
        }

        /// <summary>
        /// The spray chart reuses the zones mapping, so its values also carry the "zones." prefix.
        /// </summary>
        public static string MapSprayChartDisplayMode(ZoneSprayDisplayMode displayMode)
        {
            return MapZonesDisplayModeContext(displayMode);
        }

        private static string NormalizeRangeSetName(string name)
        {
            return name.Replace(" ", string.Empty, StringComparison.Ordinal);
        }

        /// <summary>
        /// Walks the visual filter's child filters in order and returns the id of the first one
        /// whose facet group contains the facet. Children that are not facet groups are skipped.
        /// With no match, or a null argument, the result is null.
        /// </summary>
        public static string? ResolveVisualFilterTelemetryId(VisualFilter? filter, IFilterFacet<IAtBatEventWrapper>? facet)
        {
            if (filter is null || facet is null)
            {
                return null;
            }

            foreach (IVisualFilter candidate in filter.Filters)
            {
                // Check if this candidate's filter contains our facet
                if (candidate is IFilterFacetGroup<IAtBatEventWrapper> group && group.AllFacets.Contains(facet))
                {
                    return ResolveVisualFilterTelemetryId(candidate);
                }
            }

            return null;
        }

        /// <summary>
        /// These are type patterns checked in order, so an object matching more than one listed
        /// type gets the id of the earliest case. Unlisted filter types give null.
        /// </summary>
        public static string? ResolveVisualFilterTelemetryId(IVisualFilter? visualFilter)
        {
            return visualFilter switch
            {
                PitchArmFilter => "pitch.arm",
                BatArmFilter => "batter.arm",
                PitcherHitterArmFilter => "pitch.matchup",
                PitchTypeFilter => "pitch.type",
                PitchVelocityFilter => "pitch.velocity",
                PitchResultFilter => "pitch.result",
                PitchSequenceFilter => "pitch.sequence",
                HitTrajectoryFilter => "bip.type",
                AtBatResultFilter => "bip.result",
                _ => null
            };
        }

        /// <summary>
        /// With no prior selection a chart-area selection counts as "set", and with one it counts
        /// as "edit".
        /// </summary>
        public static string ResolveChartAreaSelectionAction(bool hadPriorSelection)
        {
            return hadPriorSelection ? TableFilterEditContext : TableFilterSetContext;
        }

        /// <summary>
        /// The table filter is checked first. After that, any live-selected pitch on the chart
        /// counts, as does any item in either earlier pitch or group collection passed in.
        /// </summary>
        public static bool HasActivePitchSelection(ZoneSprayChart? chart, IEnumerable<IAtBatEventEx>? oldPitches, IEnumerable<PitchGroup>? oldGroups)
        {
            if (HasActiveTableFilter(chart))
            {
                return true;
            }

            return chart?.AllPitches.Any(p => p.IsSelected) == true
                || Helpers.Any(oldPitches)
                || Helpers.Any(oldGroups);
        }

        /// <summary>
        /// A pitch already carrying the MultigameStats disabled bit shows that the table filter is
        /// applied. Failing that, a saved table state that is not all None also counts, even before
        /// it has been reapplied to the pitches.
        /// </summary>
        public static bool HasActiveTableFilter(ZoneSprayChart? chart)
        {
            if (chart is null)
            {
                return false;
            }

            if (chart.AllPitches.Any(p => p.DisabledState.HasFlag(AtBatEventDisabledState.MultigameStats)))
            {
                return true;
            }

            var state = chart.VisualSettings?.SelectedRowsTableState;
            return HasNonDefaultSelectedRowsTableState(state);
        }

        /// <summary>
        /// The saved state is non-default when any one of its five row-category arrays holds a
        /// value other than that category's None.
        /// </summary>
        private static bool HasNonDefaultSelectedRowsTableState(SelectedRowsTableState? state)
        {
            if (state is null)
            {
                return false;
            }

            return HasNonDefaultValue(state.PitchTypeBS, PitchTypeBS.None)
                || HasNonDefaultValue(state.PitchResult, PitchResult.None)
                || HasNonDefaultValue(state.BipType, BipType.None)
                || HasNonDefaultValue(state.BipResult, BipResult.None)
                || HasNonDefaultValue(state.NonBipResult, NonBipResult.None);
        }

        private static bool HasNonDefaultValue<T>(T[]? values, T noneValue)
            where T : struct
        {
            // A null or empty array, or one holding only noneValue, counts as default. For
            // example, [None, Fastball] is non-default.
            return values?.Length > 0 && values.Any(value => !EqualityComparer<T>.Default.Equals(value, noneValue));
        }

        /// <summary>
        /// The new count is checked first, so going from 5 zones to 0, or from 0 to 0, gives
        /// "clear". Going from 0 to 3 gives "set", and from 3 to 5 gives "edit".
        /// </summary>
        public static string ResolveChartZoneSelectionAction(int oldSelectedZoneCount, int newSelectedZoneCount)
        {
            if (newSelectedZoneCount == 0)
            {
                return MultiEntityTelemetryHelper.TableFilterClearContext;
            }

            return oldSelectedZoneCount == 0
                ? MultiEntityTelemetryHelper.TableFilterSetContext
                : MultiEntityTelemetryHelper.TableFilterEditContext;
        }

        public static string FormatEventTypesContext(IEnumerable<AtBatEventType> selectedEventTypes)
        {
            // The result is a semicolon-joined list of enum names in the order given, and an empty
            // sequence gives an empty string.
            return string.Join(";", selectedEventTypes.Select(eventType => eventType.ToString()));
        }

        /// <summary>
        /// Gives the chart filter's own mode only for the three multi-entity modes. A null chart, a
        /// null filter or any other mode gives null.
        /// </summary>
        public static DataFilterMode? ResolveChartDataFilterMode(ZoneSprayChart? chart)
        {
            var mode = chart?.DataFilter?.Mode;
            return mode is DataFilterMode.MultiGame or DataFilterMode.Reports or DataFilterMode.MultiPractice
                ? chart!.DataFilter.Mode
                : null;
        }

        /// <summary>
        /// A null report, or one whose mode is not multi-entity, yields the caller's fallback mode.
        /// </summary>
        public static DataFilterMode ResolveReportDataFilterMode(ZoneSprayChartReport? report, DataFilterMode fallbackMode)
        {
            return report?.DFM is DataFilterMode.MultiGame or DataFilterMode.Reports or DataFilterMode.MultiPractice
                ? report.DFM
                : fallbackMode;
        }

        /// <summary>
        /// Returns (visible enabled pitches in AllPitches, play pitches from CountFilteredResults).
        /// A chart without a data filter gives (0, 0). With ignoreTableFilter set, pitches disabled
        /// only by the stats table still count in the first value.
        /// </summary>
        public static (int, int) GetSearchResultCounts(ZoneSprayChart? chart, bool ignoreTableFilter = false)
        {
            if (chart?.DataFilter is null)
            {
                return (0, 0);
            }

            var resultsCount = CountEnabledPitches(chart, ignoreTableFilter);
            var filteredResultsCount = CountFilteredResults(chart);
            return (resultsCount, filteredResultsCount);
        }

        /// <summary>
        /// A live IsSelected pitch, a non-empty configured SelectedPitches list, or saved area
        /// selections all count. With no visual settings, the comparison with false makes the
        /// saved-area check read as no selection.
        /// </summary>
        public static bool HasActiveChartPitchSelection(ZoneSprayChart? chart)
        {
            if (chart is null)
            {
                return false;
            }

            if (chart.AllPitches.Any(p => p.IsSelected))
            {
                return true;
            }

            return chart.VisualSettings?.SelectedPitches is { Length: > 0 }
                || chart.VisualSettings?.AreSavedAreaSelectionsEmpty() == false;
        }

        /// <summary>
        /// Counts visible pitches that are not disabled. When a chart selection is active or
        /// ignoreTableFilter is set, the stats-table bit is ignored. For example, a visible pitch
        /// whose only disabled reason is MultigameStats counts while a selection exists and is
        /// excluded otherwise.
        /// </summary>
        public static int CountEnabledPitches(ZoneSprayChart? chart, bool ignoreTableFilter = false)
        {
            if (chart?.AllPitches is null)
            {
                return 0;
            }

            var pitches = chart.AllPitches;
            // The chart selection is checked on every call, so the same pitch flags can give
            // different totals depending on whether anything is selected.
            var ignoreMultigameStats = ignoreTableFilter || HasActiveChartPitchSelection(chart);

            return pitches.Count(p => p.IsVisible && (ignoreMultigameStats
                ? !IsDisabledExcludingTableFilter(p)
                : !p.IsDisabled));
        }

        /// <summary>
        /// A pitch disabled only by the stats table row filter (crimson highlight) can still count toward
        /// Total Visible Results when it is a chart-selected play pitch.
        /// </summary>
        private static bool IsDisabledExcludingTableFilter(IAtBatEventWrapper pitch)
        {
            // Masks off only the MultigameStats (stats table) bit and tests what remains, so a pitch whose
            // sole disabled reason is the table row filter reads as enabled here. The cast to int
            // assumes the flags enum fits in an int.
            return ((int)pitch.DisabledState & (int)~AtBatEventDisabledState.MultigameStats) != 0;
        }

        /// <summary>
        /// The filtered-results figure is the play-pitch count.
        /// </summary>
        public static int CountFilteredResults(ZoneSprayChart? chart)
        {
            return CountPlayPitches(chart);
        }

        /// <summary>
        /// Reads chart.Pitches, not AllPitches, and considers enabled pitches only. Live IsSelected
        /// pitches take priority. Next come configured selections matched by reference or by
        /// AtBatEvent id. Otherwise all enabled pitches count. For example, 10 enabled pitches with
        /// nothing live-selected and a configured list matching 2 of them gives 2, and a list
        /// matching none gives 10.
        /// </summary>
        public static int CountPlayPitches(ZoneSprayChart? chart)
        {
            if (chart?.Pitches is null)
            {
                return 0;
            }

            var enabledPitches = chart.Pitches.Where(p => !p.IsDisabled).ToArray();
            if (enabledPitches.Any(p => p.IsSelected))
            {
                return enabledPitches.Count(p => p.IsSelected);
            }

            // This is also true when only saved area selections exist. In that case
            // configuredSelection can be empty and the count falls through to all enabled pitches.
            if (HasActiveChartPitchSelection(chart))
            {
                var configuredSelection = chart.VisualSettings?.SelectedPitches;
                if (configuredSelection is { Length: > 0 })
                {
                    var selectedConfigured = enabledPitches.Count(p =>
                        configuredSelection.Any(selected =>
                            ReferenceEquals(selected, p)
                            || selected.AtBatEvent.Id == p.AtBatEvent.Id));
                    if (selectedConfigured > 0)
                    {
                        return selectedConfigured;
                    }
                }
            }

            return enabledPitches.Length;
        }

        /// <summary>
        /// Rebuilds the chart stats from the saved table-row selection and marks each pitch with
        /// the stats-table disabled bit accordingly. A chart without stats is left untouched.
        /// </summary>
        public static void ReapplySavedTableFilter(ZoneSprayChart? chart)
        {
            if (chart?.Stats is null)
            {
                return;
            }

            var state = chart.VisualSettings?.SelectedRowsTableState;
            // With no saved selection, the table bit is cleared on every pitch so an earlier table
            // filter does not linger.
            if (state is null || !HasNonDefaultSelectedRowsTableState(state))
            {
                chart.AllPitches.DoNow(p => p.SetMultigameStatsDisabledState(false));
                return;
            }

            // CreateStats, UpdateStats and EndStats run in that order, over every pitch and with
            // no cancellation, so BasicStats holds current rows before saved values are looked up
            // in it below.
            chart.Stats.CreateStats();
            var statsToken = new ChartsStatsToken
            {
                Token = System.Threading.CancellationToken.None,
                Predicate = _ => true
            };
            chart.Stats.UpdateStats(statsToken);
            chart.Stats.EndStats();

            // Null means no non-default saved state. An empty array means saved values exist but
            // none matched a stats row, which triggers the retry below.
            var values = ResolveStatsFromSavedTableState(chart);
            if (values is null)
            {
                chart.AllPitches.DoNow(p => p.SetMultigameStatsDisabledState(false));
                return;
            }

            if (values.Length == 0)
            {
                // The retry uses null-tolerant lookups over the same category order. If it also
                // finds nothing, pitches keep their current MultigameStats state.
                ApplyTableFilterFromSavedStateEnums(chart, state);
                return;
            }

            ApplyTableFilterToPitches(chart, values);
        }

        /// <summary>
        /// Only the first non-default category is used, in the order pitch type, pitch result, BIP
        /// type, BIP result, non-BIP result, and later categories are ignored. The null-forgiving
        /// operator relies on ReapplySavedTableFilter having already checked Stats.
        /// </summary>
        private static void ApplyTableFilterFromSavedStateEnums(ZoneSprayChart chart, SelectedRowsTableState state)
        {
            var stats = chart.Stats!.BasicStats;
            StatsBase[]? values = null;

            if (HasNonDefaultValue(state.PitchTypeBS, PitchTypeBS.None))
            {
                values = ResolveStats(state.PitchTypeBS, PitchTypeBS.None,
                    value => stats.PitchTypeStats?.FirstOrDefault(stat => stat.PitchType == value));
            }
            else if (HasNonDefaultValue(state.PitchResult, PitchResult.None))
            {
                values = ResolveStats(state.PitchResult, PitchResult.None,
                    value => stats.PitchResultStats?.FirstOrDefault(stat => stat.PitchResult == value));
            }
            else if (HasNonDefaultValue(state.BipType, BipType.None))
            {
                values = ResolveStats(state.BipType, BipType.None,
                    value => stats.BipTypeStats?.FirstOrDefault(stat => stat.BipType == value));
            }
            else if (HasNonDefaultValue(state.BipResult, BipResult.None))
            {
                values = ResolveStats(state.BipResult, BipResult.None,
                    value => stats.BipResultStats?.FirstOrDefault(stat => stat.BipResult == value));
            }
            else if (HasNonDefaultValue(state.NonBipResult, NonBipResult.None))
            {
                values = ResolveStats(state.NonBipResult, NonBipResult.None,
                    value => stats.NonBipResultStats?.FirstOrDefault(stat => stat.NonBipResult == value));
            }

            // Pitch states change only when at least one row was resolved.
            if (values is { Length: > 0 })
            {
                ApplyTableFilterToPitches(chart, values);
            }
        }

        /// <summary>
        /// When the stats table yields only header subtotal rows (e.g. PitchType = None with multiple metrics),
        /// keep concrete rows only so the chart filter matches the on-screen filter result.
        /// </summary>
        public static StatsBase[]? NormalizeTableFilterSelection(StatsBase[]? values)
        {
            // With no rows or a single row there is nothing redundant to drop, and the same array
            // instance is returned.
            if (values is null || values.Length <= 1)
            {
                return values;
            }

            // Works on a copy so the caller's array is never modified.
            var list = new List<StatsBase>(values);
            RemoveRedundantHeaderRows<PitchTypeStat>(list, stat => stat.PitchType == PitchTypeBS.None);
            RemoveRedundantHeaderRows<PitchResultStat>(list, stat => stat.PitchResult == Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.None);
            RemoveRedundantHeaderRows<BipTypeStat>(list, stat => stat.BipType == BipType.None);
            // For BIP results, Groundout and Flyout are treated as header rows alongside None, so
            // they are dropped whenever concrete BIP-result rows are also selected.
            RemoveRedundantHeaderRows<BipResultStat>(list, stat => stat.BipResult == BipResult.None
                || stat.BipResult == BipResult.Groundout
                || stat.BipResult == BipResult.Flyout);
            RemoveRedundantHeaderRows<NonBipResultStat>(list, stat => stat.NonBipResult == NonBipResult.None);
            return list.ToArray();
        }

        /// <summary>
        /// A null or emptied selection clears the table bit on every pitch. Otherwise each pitch
        /// gets the bit when no selected row's Where accepts it. For example, with Fastball and
        /// Slider rows selected, a pitch matched by neither is disabled.
        /// </summary>
        public static void ApplyTableFilterToPitches(ZoneSprayChart? chart, StatsBase[]? values)
        {
            if (chart is null)
            {
                return;
            }

            values = NormalizeTableFilterSelection(values);

            // Live chart selections are cleared on every pitch before the table filter is applied,
            // so the two do not combine.
            chart.AllPitches.DoNow(p => p.IsSelected = false);

            if (values is null || values.Length == 0)
            {
                chart.AllPitches.DoNow(p => p.SetMultigameStatsDisabledState(false));
                return;
            }

            chart.AllPitches.DoNow(p => p.SetMultigameStatsDisabledState(values.All(v => !v.Where(p))));
        }

        /// <summary>
        /// Uses the same category priority as ApplyTableFilterFromSavedStateEnums but reads the
        /// stat collections directly.
        /// </summary>
        private static StatsBase[]? ResolveStatsFromSavedTableState(ZoneSprayChart chart)
        {
            var state = chart.VisualSettings?.SelectedRowsTableState;
            if (state is null || !HasNonDefaultSelectedRowsTableState(state))
            {
                return null;
            }

            var stats = chart.Stats!.BasicStats;
            if (HasNonDefaultValue(state.PitchTypeBS, PitchTypeBS.None))
            {
                return ResolveStats(state.PitchTypeBS, PitchTypeBS.None,
                    value => stats.PitchTypeStats.FirstOrDefault(stat => stat.PitchType == value));
            }

            if (HasNonDefaultValue(state.PitchResult, PitchResult.None))
            {
                return ResolveStats(state.PitchResult, PitchResult.None,
                    value => stats.PitchResultStats.FirstOrDefault(stat => stat.PitchResult == value));
            }

            if (HasNonDefaultValue(state.BipType, BipType.None))
            {
                return ResolveStats(state.BipType, BipType.None,
                    value => stats.BipTypeStats.FirstOrDefault(stat => stat.BipType == value));
            }

            if (HasNonDefaultValue(state.BipResult, BipResult.None))
            {
                return ResolveStats(state.BipResult, BipResult.None,
                    value => stats.BipResultStats.FirstOrDefault(stat => stat.BipResult == value));
            }

            if (HasNonDefaultValue(state.NonBipResult, NonBipResult.None))
            {
                return ResolveStats(state.NonBipResult, NonBipResult.None,
                    value => stats.NonBipResultStats.FirstOrDefault(stat => stat.NonBipResult == value));
            }

            return null;
        }

        /// <summary>
        /// Drops None values, looks each remaining value up as a stats row and discards values with
        /// no row, keeping the saved order. For example [None, Fastball, Sinker] with no Sinker row
        /// gives just the Fastball row.
        /// </summary>
        private static StatsBase[] ResolveStats<TValue, TStat>(
            TValue[] values,
            TValue noneValue,
            Func<TValue, TStat?> resolveStat)
            where TStat : StatsBase
        {
            return values
                .Where(value => !EqualityComparer<TValue>.Default.Equals(value, noneValue))
                .Select(resolveStat)
                .Where(stat => stat is not null)
                .Cast<StatsBase>()
                .ToArray();
        }

        /// <summary>
        /// Removes header rows of one stat type from the list in place. Nothing is removed when
        /// that type has at most one row or when every one of its rows is a header, so a lone
        /// header selection still filters.
        /// </summary>
        private static void RemoveRedundantHeaderRows<TStat>(List<StatsBase> values, Func<TStat, bool> isHeaderRow)
            where TStat : StatsBase
        {
            var stats = values.OfType<TStat>().ToArray();
            if (stats.Length <= 1)
            {
                return;
            }

            var concreteRows = stats.Where(stat => !isHeaderRow(stat)).ToArray();
            if (concreteRows.Length == 0)
            {
                return;
            }

            foreach (var headerRow in stats.Where(isHeaderRow))
            {
                values.Remove(headerRow);
            }
        }

        /// <summary>
        /// Re-applies search counts after play-filter recalculations so the header stays consistent.
        /// </summary>
        public static void SyncSearchResultCounts(ZoneSprayChart? chart, bool ignoreTableFilter = false)
        {
            // Outside the multi-entity modes the bridge's counts are left as they are.
            if (chart?.DataFilter is null || !IsMultiEntityMode(chart.DataFilter.Mode))
            {
                return;
            }

            var (resultsCount, filteredResultsCount) = GetSearchResultCounts(chart, ignoreTableFilter);
            MultiEntityTelemetryBridge.UpdateSearchResultCounts(resultsCount, filteredResultsCount);
        }

        /// <summary>
        /// The given mode sets only the view area, while the scouting type, expression and data
        /// source come from the chart's own filter. A non-empty player id switches the snapshot to
        /// player fields and nulls the team name. The team id is always filled. Both counts are
        /// stored as strings.
        /// </summary>
        public static TelemetryViewContextSnapshot? CreateViewContextSnapshotFromChart(ZoneSprayChart? chart, DataFilterMode mode)
        {
            if (chart?.DataFilter is null)
            {
                return null;
            }

            var filter = chart.DataFilter;
            var primary = filter.MainPlayerFilter;
            var viewArea = MapViewArea(mode);
            var useChartPlayerSearch = !primary.PlayerId.IsEmpty;
            var (resultsCount, filteredResultsCount) = GetSearchResultCounts(chart);

            return new TelemetryViewContextSnapshot
            {
                ViewArea = viewArea,
                ViewScoutingType = filter.ScoutingType.ToString(),
                ViewExpression = filter.GetStringExpressionForServerFilters(),
                ViewDataSource = filter.DataSourceType.ToString(),
                ViewLeagueId = primary.LeagueId.Id,
                ViewSeasonId = primary.SeasonId.Id,
                ViewTeamId = primary.TeamId.Id,
                ViewTeamName = useChartPlayerSearch ? null : primary.Name,
                ViewPlayerId = useChartPlayerSearch ? primary.PlayerId.Id : null,
                ViewPlayerName = useChartPlayerSearch ? primary.Name : null,
                ViewSearchPlayerType = MapSearchPlayerType(primary.PlayerType),
                ViewResultsCount = resultsCount.ToString(),
                ViewFilteredResultsCount = filteredResultsCount.ToString()
            };
        }

        /// <summary>
        /// Copies the twenty listed properties into a new instance, so changing a property on the
        /// copy does not change the original snapshot object.
        /// </summary>
        public static TelemetryViewContextSnapshot? CloneViewContextSnapshot(TelemetryViewContextSnapshot? snapshot)
        {
            if (snapshot is null)
            {
                return null;
            }

            return new TelemetryViewContextSnapshot
            {
                ViewArea = snapshot.ViewArea,
                ViewDetails = snapshot.ViewDetails,
                ViewScoutingType = snapshot.ViewScoutingType,
                ViewExpression = snapshot.ViewExpression,
                ViewDataSource = snapshot.ViewDataSource,
                ViewLeagueName = snapshot.ViewLeagueName,
                ViewLeagueId = snapshot.ViewLeagueId,
                ViewSeasonName = snapshot.ViewSeasonName,
                ViewSeasonId = snapshot.ViewSeasonId,
                ViewTeamName = snapshot.ViewTeamName,
                ViewTeamId = snapshot.ViewTeamId,
                ViewPlayerName = snapshot.ViewPlayerName,
                ViewPlayerId = snapshot.ViewPlayerId,
                ViewVideoAssetType = snapshot.ViewVideoAssetType,
                ViewVideoPreroll = snapshot.ViewVideoPreroll,
                ViewVideoAngleCount = snapshot.ViewVideoAngleCount,
                ViewSelectedAngles = snapshot.ViewSelectedAngles,
                ViewSearchPlayerType = snapshot.ViewSearchPlayerType,
                ViewResultsCount = snapshot.ViewResultsCount,
                ViewFilteredResultsCount = snapshot.ViewFilteredResultsCount
            };
        }

        public static void TrackTabAction(
            DataFilterMode mode,
            string activityName,
            string description,
            string? actionContext = null,
            string? filterAction = null)
        {
            // Unlike TrackFilterNameAction, there is no check of the bridge's suppression flag
            // here, only the mode gate.
            if (!IsMultiEntityMode(mode))
            {
                return;
            }

            var viewArea = MapViewArea(mode);
            MultiEntityTelemetryBridge.TrackUserAction(activityName, description, actionContext, viewArea, filterAction);
        }

        /// <summary>
        /// There is no mode gate, so Feature and ViewArea are null outside the multi-entity modes.
        /// The player-or-team choice follows the same non-empty player id rule as the snapshot
        /// builder.
        /// </summary>
        public static TelemetryMultiEntitySearchSeasonsConfirmedContext CreateSearchSeasonsConfirmedContext(
            DataFilter filter,
            DataFilterMode mode,
            int selectedSeasonCount)
        {
            var primary = filter.MainPlayerFilter;
            var viewArea = MapViewArea(mode);
            var useChartPlayerSearch = !primary.PlayerId.IsEmpty;
            return new TelemetryMultiEntitySearchSeasonsConfirmedContext
            {
                Feature = viewArea,
                Description = "User confirmed season selection",
                ViewArea = viewArea,
                DataSource = filter.DataSourceType.ToString(),
                LeagueId = primary.LeagueId.Id,
                SeasonId = primary.SeasonId.Id,
                TeamId = primary.TeamId.Id,
                TeamName = useChartPlayerSearch ? null : primary.Name,
                PlayerId = useChartPlayerSearch ? primary.PlayerId.Id : null,
                PlayerName = useChartPlayerSearch ? primary.Name : null,
                ScoutingType = filter.ScoutingType.ToString(),
                Expression = filter.GetStringExpressionForServerFilters(),
                SearchPlayerType = MapSearchPlayerType(primary.PlayerType),
                SeasonCountContext = FormatSeasonCount(selectedSeasonCount)
            };
        }

        /// <summary>
        /// The counts are taken as given rather than computed from a chart. ActivityName and
        /// ViewArea are null outside the multi-entity modes, while Description always has a value.
        /// </summary>
        public static TelemetryMultiEntitySearchLoadedContext CreateSearchLoadedContext(
            DataFilter filter,
            DataFilterMode mode,
            int resultsCount,
            int filteredResultsCount,
            bool useSharedResultsCount = false)
        {
            var primary = filter.MainPlayerFilter;
            var viewArea = MapViewArea(mode);
            var useChartPlayerSearch = !primary.PlayerId.IsEmpty;

            return new TelemetryMultiEntitySearchLoadedContext
            {
                ActivityName = MapSearchLoadedActivity(mode),
                Feature = viewArea,
                Description = MapSearchLoadedDescription(mode),
                ViewArea = viewArea,
                DataSource = filter.DataSourceType.ToString(),
                LeagueId = primary.LeagueId.Id,
                SeasonId = primary.SeasonId.Id,
                TeamId = primary.TeamId.Id,
                TeamName = useChartPlayerSearch ? null : primary.Name,
                PlayerId = useChartPlayerSearch ? primary.PlayerId.Id : null,
                PlayerName = useChartPlayerSearch ? primary.Name : null,
                ScoutingType = filter.ScoutingType.ToString(),
                Expression = filter.GetStringExpressionForServerFilters(),
                SearchPlayerType = MapSearchPlayerType(primary.PlayerType),
                ResultsCount = resultsCount,
                FilteredResultsCount = filteredResultsCount,
                UseSharedResultsCount = useSharedResultsCount
            };
        }
    }
}
