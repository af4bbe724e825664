/*
 * Lets the user filter events by their position in the at-bat, using each event's DisplayIndex as
 * the facet value. The facet list runs from 1 up to the highest index seen on a pitch. Selection
 * is saved to and loaded from the PitchSequences slot of the shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Games;
using Pelberia.Filtering;
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Model.MultiGame.VisualFilters
{
    public sealed class PitchSequenceFilter : VisualFilterBase<IAtBatEventWrapper, int>
    {
        internal PitchSequenceFilter()
        {
            VisibleFacetsOrder = null;
            Init(pw => pw.AtBatEvent.DisplayIndex);
        }


        /// <summary>
        /// Non-pitch events are left out of the maximum, but the selector still reads their
        /// DisplayIndex. Example: pitches with indices 1, 3 and 4 give facets 1, 2, 3, 4, so 2 is
        /// offered although no pitch has it. With no pitches, maxValue stays 0 and Range(1, 0) is
        /// empty.
        /// </summary>
        protected override IEnumerable<int> BuildDistinctValues(IEnumerable<IAtBatEventWrapper> items)
        {
            var maxValue = 0;
            var wrappers = items.Where(p => p.AtBatEvent.AtBatEventType == AtBatEventType.Pitch)
                .ToArray();

            if (wrappers.Any())
                maxValue = wrappers.Max(x => x.AtBatEvent.DisplayIndex);

            return Enumerable.Range(1, maxValue);
        }

        public override void SaveState(VisualFilterSelectionState state)
        {
            if (state == null) throw new ArgumentNullException(nameof(state));
            state.PitchSequences = Selected.ToArray();
        }

        public override void Load(VisualFilterSelectionState state)
        {
            if (state == null) throw new ArgumentNullException(nameof(state));
            SetSelection(state.PitchSequences);
        }
    }
}
