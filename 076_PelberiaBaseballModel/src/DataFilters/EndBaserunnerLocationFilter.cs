/*
 * Builds an end-of-play baserunner location filter over multi-game at-bat events from two child
 * facet groups: one for runners safe at a base and one for runners put out at a base. The outer
 * group owns both children and passes them the same DataFilter, whose Mode and
 * SelectedBaserunnerIds drive each child's per-event test. Save, load and reset are forwarded to
 * each child in turn. Each child offers a fixed option list taken from the
 * EndBaserunnerLocationFilterOption enum, and a selection change in either child re-raises
 * ShortSummary on the outer group.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Disposables;
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using Pelberia.Filtering;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters
{
    public sealed class EndBaserunnerLocationFilter : CompositeEditableFilterFacetGroup<IMultiGameAtBatEvent>, IDataFilter
    {
        /// <summary>
        /// Shared with both child groups, so baserunner selection and mode changes made on it reach
        /// all three objects.
        /// </summary>
        private readonly DataFilter _dataFilter;

        internal EndBaserunnerLocationFilter(DataFilter dataFilter)
        {
            ArgumentNullException.ThrowIfNull(dataFilter, "dataFilter");

            _dataFilter = dataFilter;

            // Both children must exist before AddGroups registers them, and before the
            // subscriptions below read their Selected collections.
            SafeFilter = new EndBaserunnerLocationSafeFilter(dataFilter);
            OutFilter = new EndBaserunnerLocationOutFilter(dataFilter);

            AddGroups(SafeFilter, OutFilter);

            // Facets are created once with no events; both child groups build their option lists
            // from the enum alone and ignore the items they are given.
            CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());

            // The subscription results are not kept, so these handlers stay attached for as long
            // as the child groups' Selected collections live.
            SafeFilter.Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
            OutFilter.Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
        }

        public EndBaserunnerLocationSafeFilter SafeFilter { get; }

        public EndBaserunnerLocationOutFilter OutFilter { get; }

        /// <summary>
        /// Reads through to the shared DataFilter on each access rather than keeping a copy.
        /// </summary>
        public IEnumerable<EntityId> SelectedBaserunnerIds => _dataFilter.SelectedBaserunnerIds;

        /// <summary>
        /// The composite group is itself the predicate, so callers filter through this instance.
        /// </summary>
        public IFilterPredicate<IMultiGameAtBatEvent> FilterPredicate => this;

        /// <summary>
        /// Client-side only, and valid for any selection of its fixed options.
        /// </summary>
        public bool IsServerFilter => false;

        public bool IsValid => true;

        public override string Summary
        {
            get
            {
                // The result starts with a line break, then the localized label, a colon, a space
                // and the base class summary.
                return $"\n{DataFilterResources.EndBaserunnersLocation}: {base.Summary}";
            }
        }

        /// <summary>
        /// The base ShortSummary may be null; it is replaced with an empty string so the NotNull
        /// promise holds.
        /// </summary>
        [NotNull]
        public override string ShortSummary => base.ShortSummary ?? "";

        /// <summary>
        /// Each facet group is cast to IDataFilter; a registered group that does not implement it
        /// would throw InvalidCastException here.
        /// </summary>
        public void SaveSelectionState([NotNull] DataFilterSelectionState state)
        {
            foreach (var group in FacetGroups)
            {
                ((IDataFilter)group).SaveSelectionState(state);
            }
        }

        /// <summary>
        /// Mirrors SaveSelectionState: each child restores its own slice of the stored state, safe
        /// and out locations separately.
        /// </summary>
        public void LoadFrom([NotNull] IDataFilterSelectionSource source)
        {
            foreach (var group in FacetGroups)
            {
                ((IDataFilter)group).LoadFrom(source);
            }
        }

        /// <summary>
        /// Each group is cast to IResetable, with the same cast requirement as the save and load
        /// methods.
        /// </summary>
        public void Reset()
        {
            foreach (var group in FacetGroups)
            {
                ((IResetable)group).Reset();
            }
        }

        /// <summary>
        /// Facet group for runners put out at a base; an event passes when a matching runner was
        /// out with an end base in the option's base set.
        /// </summary>
        public sealed class EndBaserunnerLocationOutFilter : DataFilterValueFacetGroup<EndBaserunnerLocationFilterOption>
        {
            private readonly DataFilter _dataFilter;

            /// <summary>
            /// Maps each option to the bases it covers; AllOuts covers all four. AllSafe has no
            /// key, so Mapping[AllSafe] throws KeyNotFoundException.
            /// </summary>
            internal static readonly Dictionary<EndBaserunnerLocationFilterOption, ICollection<EndBaserunnerLocationFilterOption>> Mapping =
                new Dictionary<EndBaserunnerLocationFilterOption, ICollection<EndBaserunnerLocationFilterOption>>();

            /// <summary>
            /// Runs once per type before first use; InitializeMapping uses Dictionary.Add, so
            /// adding a second entry for an existing option throws.
            /// </summary>
            static EndBaserunnerLocationOutFilter()
            {
                InitializeMapping(EndBaserunnerLocationFilterOption.FirstBase, EndBaserunnerLocationFilterOption.FirstBase);
                InitializeMapping(EndBaserunnerLocationFilterOption.SecondBase, EndBaserunnerLocationFilterOption.SecondBase);
                InitializeMapping(EndBaserunnerLocationFilterOption.ThirdBase, EndBaserunnerLocationFilterOption.ThirdBase);
                InitializeMapping(EndBaserunnerLocationFilterOption.Home, EndBaserunnerLocationFilterOption.Home);
                InitializeMapping(EndBaserunnerLocationFilterOption.AllOuts,
                    EndBaserunnerLocationFilterOption.FirstBase, EndBaserunnerLocationFilterOption.SecondBase,
                    EndBaserunnerLocationFilterOption.ThirdBase, EndBaserunnerLocationFilterOption.Home);
            }

            internal EndBaserunnerLocationOutFilter(DataFilter dataFilter)
            {
                ArgumentNullException.ThrowIfNull(dataFilter, "dataFilter");

                _dataFilter = dataFilter;

                // Per-option decisions come from IsFiltered; the second delegate throws
                // InvalidOperationException whenever it is invoked.
                Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, EndBaserunnerLocationFilterOption>(IsFiltered),
                    _ =>
                    {
                        throw new InvalidOperationException();
                    });
            }

            /// <summary>
            /// Comma-joined abbreviations of the selected options; for example, FirstBase and Home
            /// give FirstBaseOutAbbr, then ", ", then HomeOut. An empty selection gives an empty
            /// string.
            /// </summary>
            public override string Summary
            {
                get
                {
                    return String.Join(", ",
                                       Selected.Select(EnumToString));
                }
            }

            /// <summary>
            /// Same text as Summary.
            /// </summary>
            public override string ShortSummary
            {
                get
                {
                    return String.Join(", ",
                                       Selected.Select(EnumToString));
                }
            }

            /// <summary>
            /// Covers only the four bases and AllOuts; AllSafe falls to the default case and throws
            /// ArgumentOutOfRangeException.
            /// </summary>
            public static string EnumToString(
                EndBaserunnerLocationFilterOption value)
            {
                switch (value)
                {
                    case EndBaserunnerLocationFilterOption.FirstBase:
                        return DataFilterResources.FirstBaseOutAbbr;
                    case EndBaserunnerLocationFilterOption.SecondBase:
                        return DataFilterResources.SecondBaseOutAbbr;
                    case EndBaserunnerLocationFilterOption.ThirdBase:
                        return DataFilterResources.ThirdBaseOutAbbr;
                    case EndBaserunnerLocationFilterOption.Home:
                        return DataFilterResources.HomeOut;
                    case EndBaserunnerLocationFilterOption.AllOuts:
                        return DataFilterResources.AllOuts;
                    default:
                        throw new ArgumentOutOfRangeException("value", value,
                                                              null);
                }
            }

            /// <summary>
            /// The HashSet drops any duplicate bases passed in results.
            /// </summary>
            private static void InitializeMapping(
                EndBaserunnerLocationFilterOption option,
                params EndBaserunnerLocationFilterOption[] results)
            {
                Mapping.Add(option,
                            new HashSet<EndBaserunnerLocationFilterOption>(
                                results));
            }

            /// <summary>
            /// Ignores the events and returns every enum value except AllSafe, so the offered
            /// options do not depend on the data.
            /// </summary>
            protected override IEnumerable<EndBaserunnerLocationFilterOption>
                BuildDistinctValues(
                    IEnumerable<IMultiGameAtBatEvent> items)
            {
                return
                    ((EndBaserunnerLocationFilterOption[])
                        Enum.GetValues(typeof(EndBaserunnerLocationFilterOption)))
                        .Except(EndBaserunnerLocationFilterOption.AllSafe);
            }

            /// <summary>
            /// Restores only the out-location slice of the stored state.
            /// </summary>
            protected override void LoadSelection(
                [NotNull] IDataFilterSelectionSource source)
            {
                ModelContract.RequiresArgumentNotNull(source != null, "source");

                SelectFrom(source.State.OutEndBaserunnerLocations);
            }

            /// <summary>
            /// Stores a snapshot array of the current selection, so later selection changes do not
            /// alter the saved state.
            /// </summary>
            protected override void TrueSaveSelectionState(
                DataFilterSelectionState selectionState)
            {
                ModelContract.RequiresArgumentNotNull(selectionState != null,
                                                      "selectionState");

                selectionState.OutEndBaserunnerLocations = Selected.ToArray();
            }

            /// <summary>
            /// Returning true excludes the event for this option, and false keeps it. The checks
            /// run from cheapest rejection to the per-runner search.
            /// </summary>
            private bool IsFiltered(IMultiGameAtBatEvent atBatEvent,
                EndBaserunnerLocationFilterOption value)
            {
                ArgumentNullException.ThrowIfNull(atBatEvent, "atBatEvent");

                // Bullpen practice sessions are rejected according to the shared filter's Mode
                // before any runner data is read.
                if (DataFilterExtensions.IsPracticeSessionFiltered(
                    _dataFilter.Mode,
                    atBatEvent.AtBat.InningHalf.Inning.Game.SessionType,
                    new[] { PracticeSessionType.Bullpen }))
                {
                    return true;
                }

                // Rejects events with no base running at all. It also rejects a strikeout on the
                // at-bat's last pitch in which no runner who started on a base (FromBase above
                // zero) was put out.
                if (atBatEvent.BaseRunnings.IsEmpty()
                    || (atBatEvent.IsLastPitchInAtBat
                        && atBatEvent.AtBat.Result.IsStrikeout()
                        && !atBatEvent.BaseRunnings.IsEmpty()
                        && !atBatEvent.BaseRunnings.Any(
                            br => (br.FromBase > 0) && br.Result.IsOut())))
                {
                    return true;
                }

                // The base indices for this option; they are compared against each running's
                // ToBase.
                int[] filteredValues = value.GetFilterValues(false);

                // With no baserunners selected, any runner counts; otherwise only runners whose
                // player id matches a selected id.
                if (_dataFilter.SelectedBaserunnerIds.IsEmpty())
                {
                    // The mapped set for value is non-empty and its elements are not used in the
                    // test, so this reduces to keeping the event when any running ended out at one
                    // of filteredValues.
                    return !Mapping[value].Any(
                        _ => atBatEvent.BaseRunnings.Any(
                            br => br.Result.IsOut()
                                && filteredValues.Contains(br.ToBase)));
                }

                // A running whose Runner or Player is null yields a null id here, so it can only
                // match through the comparison with sbr.Id.
                return !Mapping[value].Any(
                    _ => atBatEvent.BaseRunnings.Any(br =>
                                                     _dataFilter.SelectedBaserunnerIds
                                                                .Any(
                                                                    sbr =>
                                                                    sbr.Id
                                                                    ==
                                                                    br.Runner?
                                                                      .Player?
                                                                      .Id
                                                                      .Id)
                                                     && br.Result.IsOut()
                                                     && filteredValues.Contains(
                                                         br.ToBase)));
            }
        }

        /// <summary>
        /// Facet group for runners safe at a base. It checks both where runners stand after the
        /// event and which runnings advanced to the option's bases.
        /// </summary>
        public sealed class EndBaserunnerLocationSafeFilter : DataFilterValueFacetGroup<EndBaserunnerLocationFilterOption>
        {
            private readonly DataFilter _dataFilter;

            /// <summary>
            /// Same shape as the out mapping, but keyed by AllSafe instead of AllOuts. AllOuts has
            /// no key, so Mapping[AllOuts] throws.
            /// </summary>
            internal static readonly Dictionary<EndBaserunnerLocationFilterOption, ICollection<EndBaserunnerLocationFilterOption>> Mapping =
                new Dictionary<EndBaserunnerLocationFilterOption, ICollection<EndBaserunnerLocationFilterOption>>();


            static EndBaserunnerLocationSafeFilter()
            {
                InitializeMapping(EndBaserunnerLocationFilterOption.FirstBase, EndBaserunnerLocationFilterOption.FirstBase);
                InitializeMapping(EndBaserunnerLocationFilterOption.SecondBase, EndBaserunnerLocationFilterOption.SecondBase);
                InitializeMapping(EndBaserunnerLocationFilterOption.ThirdBase, EndBaserunnerLocationFilterOption.ThirdBase);
                InitializeMapping(EndBaserunnerLocationFilterOption.Home, EndBaserunnerLocationFilterOption.Home);
                InitializeMapping(EndBaserunnerLocationFilterOption.AllSafe,
                    EndBaserunnerLocationFilterOption.FirstBase, EndBaserunnerLocationFilterOption.SecondBase,
                    EndBaserunnerLocationFilterOption.ThirdBase, EndBaserunnerLocationFilterOption.Home);
            }

            internal EndBaserunnerLocationSafeFilter(DataFilter dataFilter)
            {
                ArgumentNullException.ThrowIfNull(dataFilter, "dataFilter");

                _dataFilter = dataFilter;

                Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, EndBaserunnerLocationFilterOption>(IsFiltered),
                    _ =>
                    {
                        throw new InvalidOperationException();
                    });
            }

            public override string Summary
            {
                get
                {
                    return String.Join(", ",
                                       Selected.Select(EnumToString));
                }
            }

            public override string ShortSummary
            {
                get
                {
                    return String.Join(", ",
                                       Selected.Select(EnumToString));
                }
            }

            /// <summary>
            /// Covers the four bases and AllSafe; AllOuts reaches the default case and throws
            /// ArgumentOutOfRangeException.
            /// </summary>
            internal static string EnumToString(
                EndBaserunnerLocationFilterOption value)
            {
                switch (value)
                {
                    case EndBaserunnerLocationFilterOption.FirstBase:
                        return DataFilterResources.FirstBaseAbbr;
                    case EndBaserunnerLocationFilterOption.SecondBase:
                        return DataFilterResources.SecondBaseAbbr;
                    case EndBaserunnerLocationFilterOption.ThirdBase:
                        return DataFilterResources.ThirdBaseAbbr;
                    case EndBaserunnerLocationFilterOption.Home:
                        return DataFilterResources.Home;
                    case EndBaserunnerLocationFilterOption.AllSafe:
                        return DataFilterResources.AllSafe;
                    default:
                        throw new ArgumentOutOfRangeException("value", value,
                                                              null);
                }
            }

            private static void InitializeMapping(
                EndBaserunnerLocationFilterOption option,
                params EndBaserunnerLocationFilterOption[] results)
            {
                Mapping.Add(option,
                            new HashSet<EndBaserunnerLocationFilterOption>(
                                results));
            }

            /// <summary>
            /// Every enum value except AllOuts, again independent of the events passed in.
            /// </summary>
            protected override IEnumerable<EndBaserunnerLocationFilterOption>
                BuildDistinctValues(
                    IEnumerable<IMultiGameAtBatEvent> items)
            {
                return
                    ((EndBaserunnerLocationFilterOption[])
                        Enum.GetValues(typeof(EndBaserunnerLocationFilterOption)))
                        .Except(EndBaserunnerLocationFilterOption.AllOuts);
            }

            /// <summary>
            /// Restores only the safe-location slice, independent of the out group's slice.
            /// </summary>
            protected override void LoadSelection(
                [NotNull] IDataFilterSelectionSource source)
            {
                ModelContract.RequiresArgumentNotNull(source != null, "source");

                SelectFrom(source.State.SafeEndBaserunnerLocations);
            }

            /// <summary>
            /// Writes only SafeEndBaserunnerLocations, leaving the out group's field to that group.
            /// </summary>
            protected override void TrueSaveSelectionState(
                DataFilterSelectionState selectionState)
            {
                ModelContract.RequiresArgumentNotNull(selectionState != null,
                                                      "selectionState");

                selectionState.SafeEndBaserunnerLocations = Selected.ToArray();
            }

            private bool IsFiltered(IMultiGameAtBatEvent atBatEvent,
                EndBaserunnerLocationFilterOption value)
            {
                ArgumentNullException.ThrowIfNull(atBatEvent, "atBatEvent");

                // Same bullpen rejection as the out group, applied before any runner data is read.
                if (DataFilterExtensions.IsPracticeSessionFiltered(
                    _dataFilter.Mode,
                    atBatEvent.AtBat.InningHalf.Inning.Game.SessionType,
                    new[] { PracticeSessionType.Bullpen }))
                {
                    return true;
                }

                // Rejects only when there is no running and also nobody on base at the end, so an
                // event with runners still standing on base is checked further.
                if (atBatEvent.BaseRunnings.IsEmpty()
                    && atBatEvent.EndRunnersOnBase.IsEmpty)
                {
                    return true;
                }

                int[] filteredValues = value.GetFilterValues(false);

                // The first standing runner found on one of the option's bases keeps the event.
                // For example, with no runners selected, anyone on a listed base at the end of the
                // event returns false at once.
                foreach (int bi in filteredValues)
                {
                    IReadOnlyGamePlayerShift? player = atBatEvent.EndRunnersOnBase[bi];
                    if (player != null)
                    {
                        // When runners are selected, the player's id must be among them; otherwise
                        // any occupant qualifies.
                        if (_dataFilter.SelectedBaserunnerIds.IsEmpty()
                                || _dataFilter.SelectedBaserunnerIds.Contains(player.Player.Id))
                        {
                            return false;
                        }
                    }
                }

                // Fallback for events where no qualifying runner stands on the bases: keep the
                // event if some running advanced to one of filteredValues.
                if (_dataFilter.SelectedBaserunnerIds.IsEmpty())
                {
                    return !Mapping[value].Any(
                        x => atBatEvent.BaseRunnings.Any(
                            br => br.Result.IsAdvance()
                                && filteredValues.Contains(br.ToBase)));
                }

                // Same advance test restricted to selected runners, matched by the inner id of the
                // running's player; a null Runner or Player yields a null id.
                return !Mapping[value].Any(
                    x => atBatEvent.BaseRunnings.Any(
                        br => _dataFilter.SelectedBaserunnerIds
                            .Any(sbr => sbr.Id == br.Runner?.Player?.Id.Id)
                            && br.Result.IsAdvance()
                            && filteredValues.Contains(br.ToBase)));
            }
        }
    }
}
