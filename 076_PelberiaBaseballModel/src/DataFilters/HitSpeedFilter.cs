/*
 * Range filter over each at-bat's exit speed in mph, averaged with a plain mean. Events without a
 * positive exit speed are left out when the range limits are found. Selected ranges are saved to,
 * and read back from, the HitSpeed field of the selection state.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Resources.Model.MultiGame;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters
{
    public sealed class HitSpeedFilter
        : RangeFilterBase<double>
        , IVelocityDataFilter
    {
        /// <summary>
        /// The leading newline starts this label on its own line in Summary.
        /// </summary>
        public string SummaryPrefix => "\n" + DataFilterResources.BatterExitVelocity;
        public override string Summary => SummaryPrefix + ": " + base.Summary;

        protected override IEnumerable<IMultiGameAtBatEvent>? GetItemsForMinMax(IEnumerable<IMultiGameAtBatEvent>? items)
            => items is null ? null : items.Where(p => p.ExitSpeedMph > 0);

        internal override double SelectPitchValue(IMultiGameAtBatEvent atBatEvent)
            => atBatEvent.ExitSpeedMph;

        internal override double CalcAverage(IEnumerable<double> values)
            => values.Average();

        protected override void SaveSelectionState(DataFilterSelectionState selectionState, RangeData<double>[] values)
            => selectionState.HitSpeed = values;

        protected override RangeData<double>[]? LoadFromInternal(IDataFilterSelectionSource source)
            => source.State.HitSpeed;
    }
}
