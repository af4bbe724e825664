/*
 * Combines two child filters over at-bat events, one picking broad zone options and one picking
 * individual pitch zones, into a single composite filter. The constructor builds both children
 * from the same `DataFilter`, registers them as facet groups, and subscribes to each child's
 * selection changes so that `ShortSummary` is re-raised whenever either changes. Loading, saving
 * and resetting are passed to both children in turn. `ShortSummary` reads the option checkboxes,
 * or the zone ids when any are selected. `MapZones` swaps zones in fixed pairs.
 */
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Resources.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters
{
    public sealed class InZoneFilter : CompositeEditableFilterFacetGroup<IMultiGameAtBatEvent>, IDataFilter
    {
        public InZoneFilter(DataFilter dataFilter)
        {
            ArgumentNullException.ThrowIfNull(dataFilter);
            InZoneByOption = new InZoneByOptionFilter(dataFilter);
            InZoneById = new InZoneByIdFilter(dataFilter);
            AddGroups([InZoneByOption, InZoneById]);

            // Either child's selection feeds `ShortSummary`, so both subscriptions are needed to
            // keep a bound label current.
            InZoneByOption.Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
            InZoneById.Selected.Changed.Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
        }

        public InZoneByOptionFilter InZoneByOption { get; }
        public InZoneByIdFilter InZoneById { get; }

        /// <summary>
        /// Options map to zone ranges: InZone is zones 1–9, OneBallOffZone is 10–25 and OutOfZone
        /// is 26–33. OutOfZoneOneBallOffZone is the union 10–33, so any zone from 10 upward counts
        /// under two keys.
        /// </summary>
        public static readonly Dictionary<InZoneOption, PitchZone[]> ZoneOptionMap = new()
        {
            { InZoneOption.InZone, [PitchZone.Zone1, PitchZone.Zone2, PitchZone.Zone3, PitchZone.Zone4, PitchZone.Zone5, PitchZone.Zone6, PitchZone.Zone7, PitchZone.Zone8, PitchZone.Zone9] },
            { InZoneOption.OneBallOffZone, [PitchZone.Zone10, PitchZone.Zone11, PitchZone.Zone12, PitchZone.Zone13, PitchZone.Zone14, PitchZone.Zone15, PitchZone.Zone16, PitchZone.Zone17, PitchZone.Zone18, PitchZone.Zone19, PitchZone.Zone20, PitchZone.Zone21, PitchZone.Zone22, PitchZone.Zone23, PitchZone.Zone24, PitchZone.Zone25] },
            { InZoneOption.OutOfZone, [PitchZone.Zone26, PitchZone.Zone27, PitchZone.Zone28, PitchZone.Zone29, PitchZone.Zone30, PitchZone.Zone31, PitchZone.Zone32, PitchZone.Zone33] },
            { InZoneOption.OutOfZoneOneBallOffZone, [PitchZone.Zone10, PitchZone.Zone11, PitchZone.Zone12, PitchZone.Zone13, PitchZone.Zone14, PitchZone.Zone15, PitchZone.Zone16, PitchZone.Zone17, PitchZone.Zone18, PitchZone.Zone19, PitchZone.Zone20, PitchZone.Zone21, PitchZone.Zone22, PitchZone.Zone23, PitchZone.Zone24, PitchZone.Zone25, PitchZone.Zone26, PitchZone.Zone27, PitchZone.Zone28, PitchZone.Zone29, PitchZone.Zone30, PitchZone.Zone31, PitchZone.Zone32, PitchZone.Zone33] }
        };

        public IFilterPredicate<IMultiGameAtBatEvent> FilterPredicate => this;
        public bool IsServerFilter => false;
        public bool IsValid => true;

        /// <summary>
        /// Starts with a newline, then puts each child's summary on its own line.
        /// </summary>
        public override string Summary => $"\n{string.Join("\n", [InZoneByOption.Summary, InZoneById.Summary])}";
        public override string ShortSummary
        {
            get
            {
                // Indexes 0–3 are assumed to be the option facets in the order InZone, OneBallOff,
                // Out, OutOff. Fewer than four facets throws.
                var inZone = InZoneByOption.AllFacets[0].IsSelected;
                var oneBallOff = InZoneByOption.AllFacets[1].IsSelected;
                var zoneOut = InZoneByOption.AllFacets[2].IsSelected;
                var zoneOutOneBallOff = InZoneByOption.AllFacets[3].IsSelected;
                // Selected zone ids override the option checkboxes: each flag becomes whether any
                // selected id falls in that option's range.
                if (InZoneById.Selected.Any())
                {
                    inZone = InZoneById.Selected.Any(x => ZoneOptionMap[InZoneOption.InZone].Contains(x));
                    oneBallOff = InZoneById.Selected.Any(x => ZoneOptionMap[InZoneOption.OneBallOffZone].Contains(x));
                    zoneOut = InZoneById.Selected.Any(x => ZoneOptionMap[InZoneOption.OutOfZone].Contains(x));
                    zoneOutOneBallOff = InZoneById.Selected.Any(x => ZoneOptionMap[InZoneOption.OutOfZoneOneBallOffZone].Contains(x));
                }
                // Because of the overlapping union, a selected Zone27 alone sets both zoneOut and
                // zoneOutOneBallOff, so the count is 2 and Out is returned. With Zone5 and Zone12
                // selected, the count is 3 and the result is "(Multiple)". Up to two flags returns
                // the first true one in the priority order below, and none returns an empty
                // string.
                if (new bool[] { inZone, oneBallOff, zoneOut, zoneOutOneBallOff }.Count(w => w) <= 2)
                {
                    if (inZone) return DataFilterResources.Inzone_short;
                    else if (oneBallOff) return DataFilterResources.Off;
                    else if (zoneOut) return DataFilterResources.Out;
                    else if (zoneOutOneBallOff) return DataFilterResources.OutOff;
                    else return string.Empty;
                }
                else return $"({DataFilterResources.Multiple})";
            }
        }

        public void LoadFrom(IDataFilterSelectionSource source)
        {
            InZoneByOption.LoadFrom(source);
            InZoneById.LoadFrom(source);
        }

        public void Reset()
        {
            // Every facet group must implement `IResetable`, or this cast throws.
            foreach (var f in FacetGroups) ((IResetable)f).Reset();
        }

        public void SaveSelectionState(DataFilterSelectionState state)
        {
            InZoneByOption.SaveSelectionState(state);
            InZoneById.SaveSelectionState(state);
        }

        /// <summary>
        /// Pairs 1↔3, 4↔6, 7↔9, 10↔14, 11↔13, 15↔16, 17↔18, 19↔20, 21↔25, 22↔24, 26↔28, 29↔30 and
        /// 31↔33 are swapped. Zones 2, 5, 8, 12, 23, 27, 32 and any other value come back
        /// unchanged, so applying the method twice returns the input.
        /// </summary>
        public static PitchZone MapZones(PitchZone value)
        {
            return value switch
            {
                PitchZone.Zone1 => PitchZone.Zone3,
                PitchZone.Zone3 => PitchZone.Zone1,
                PitchZone.Zone4 => PitchZone.Zone6,
                PitchZone.Zone6 => PitchZone.Zone4,
                PitchZone.Zone7 => PitchZone.Zone9,
                PitchZone.Zone9 => PitchZone.Zone7,
                PitchZone.Zone10 => PitchZone.Zone14,
                PitchZone.Zone14 => PitchZone.Zone10,
                PitchZone.Zone11 => PitchZone.Zone13,
                PitchZone.Zone13 => PitchZone.Zone11,
                PitchZone.Zone15 => PitchZone.Zone16,
                PitchZone.Zone16 => PitchZone.Zone15,
                PitchZone.Zone17 => PitchZone.Zone18,
                PitchZone.Zone18 => PitchZone.Zone17,
                PitchZone.Zone19 => PitchZone.Zone20,
                PitchZone.Zone20 => PitchZone.Zone19,
                PitchZone.Zone21 => PitchZone.Zone25,
                PitchZone.Zone25 => PitchZone.Zone21,
                PitchZone.Zone22 => PitchZone.Zone24,
                PitchZone.Zone24 => PitchZone.Zone22,
                PitchZone.Zone26 => PitchZone.Zone28,
                PitchZone.Zone28 => PitchZone.Zone26,
                PitchZone.Zone29 => PitchZone.Zone30,
                PitchZone.Zone30 => PitchZone.Zone29,
                PitchZone.Zone31 => PitchZone.Zone33,
                PitchZone.Zone33 => PitchZone.Zone31,
                _ => value
            };
        }
    }
}
