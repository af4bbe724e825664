/*
 * Lets the user filter at-bat events by pitch type. Only pitch events keep their real type, and
 * the facets are the distinct types found on the loaded pitches. Selection round-trips through the
 * PitchTypes slot of the shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Games;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.MultiGame.VisualFilters
{
    public sealed class PitchTypeFilter : VisualFilterBase<IAtBatEventWrapper, PitchType>
    {
        internal PitchTypeFilter() => Init(pw =>
            MapPitchType(pw.AtBatEvent.AtBatEventType, pw.AtBatEvent.PitchType));

        /// <summary>
        /// Non-pitch events get PitchType.None, so they never carry a real pitch type.
        /// </summary>
        private static PitchType MapPitchType(AtBatEventType atBatEventType, PitchType pitchType) =>
            atBatEventType != AtBatEventType.Pitch ? PitchType.None : pitchType;

        /// <summary>
        /// Facets come only from pitch events. None appears here only if a pitch itself has that
        /// type.
        /// </summary>
        protected override IEnumerable<PitchType> BuildDistinctValues(IEnumerable<IAtBatEventWrapper> items)
        {
            return
                items.Where(i => i.AtBatEvent.AtBatEventType == AtBatEventType.Pitch)
                    .Select(p => p.AtBatEvent.PitchType)
                    .Distinct();
        }

        public override void SaveState(VisualFilterSelectionState state)
        {
            if (state == null) throw new ArgumentNullException(nameof(state));
            state.PitchTypes = Selected.ToArray();
        }

        public override void Load(VisualFilterSelectionState state)
        {
            if (state == null) throw new ArgumentNullException(nameof(state));
            SetSelection(state.PitchTypes);
        }
    }
}
