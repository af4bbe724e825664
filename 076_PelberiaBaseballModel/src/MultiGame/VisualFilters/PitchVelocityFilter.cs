/*
 * Filters at-bat events by pitch speed, using fixed speed bands. There is one band set for
 * baseball and one for softball, chosen once in the constructor. The facets are always the whole
 * band set, never derived from the data. A selection is saved as min/max pairs and restored
 * through RangeVisualFilterBase.SetSelection, which looks up each band by its exact bounds.
 */
using Pelberia.Baseball.Model.Persistance;
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Games;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.MultiGame.VisualFilters
{
    public sealed class PitchVelocityFilter : RangeVisualFilterBase<IAtBatEventWrapper, double>
    {
        private readonly bool _isBaseball;

        /// <summary>
        /// The top band of each set uses int.MaxValue as an open upper end. The lower bounds step
        /// by 10 apart from the first band.
        /// </summary>
        private static readonly Range<double>[] VelocityRangesBaseball =
        [
            new Range<double>(1, 64),
            new Range<double>(65, 74),
            new Range<double>(75, 84),
            new Range<double>(85, 94),
            new Range<double>(95, int.MaxValue)
        ];

        private static readonly Range<double>[] VelocityRangesSoftball =
        [
            new Range<double>(1, 44),
            new Range<double>(45, 54),
            new Range<double>(55, 64),
            new Range<double>(65, 74),
            new Range<double>(75, int.MaxValue)
        ];

        /// <summary>
        /// Public and static, so other code can get the same bands without building a filter.
        /// </summary>
        public static Range<double>[] GetVelocityRanges(bool isBaseball) =>
            isBaseball ? VelocityRangesBaseball : VelocityRangesSoftball;

        internal PitchVelocityFilter(bool isBaseball)
        {
            VisibleFacetsOrder = null;
            VisibleFacetsFilter = null;
            _isBaseball = isBaseball;
            // The predicate is true when the event's Speed lies outside the range, as the negated
            // Contains shows.
            Init(new FuncValueFilterPredicate<IAtBatEventWrapper, Range<double>>(
                (IAtBatEventWrapper p, Range<double> r) => !r.Contains(p.AtBatEvent.Speed)));
        }

        protected override IEnumerable<Range<double>> BuildDistinctValues(IEnumerable<IAtBatEventWrapper> items) =>
            GetVelocityRanges(_isBaseball);

        public override void SaveState(VisualFilterSelectionState state)
        {
            if (state == null) throw new ArgumentNullException(nameof(state));
            // Each band is stored as a RangeData with its bounds. Load then needs those exact Min
            // and Max values to find the band again, so changing a band's bounds stops older saved
            // selections from loading.
            state.PitchVelocities = Selected.Select(range => new Persistance.RangeData<double>()
                { Min = range.Minimum, Max = range.Maximum }).ToArray();
        }

        public override void Load(VisualFilterSelectionState state)
        {
            if (state == null) throw new ArgumentNullException(nameof(state));
            SetSelection(state.PitchVelocities);
        }
    }
}
