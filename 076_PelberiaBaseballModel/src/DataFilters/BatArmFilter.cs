/*
 * Filters at-bat events by the batter's hand, offering a fixed pair of hand values and keeping the
 * chosen hands in a persisted selection state. Facets are built once, in the constructor; later
 * CreateFacets calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Model.DataFilters
{
    public sealed class BatArmFilter
        : DataFilterValueFacetGroup<Hand>
    {
        internal BatArmFilter()
        {
            Init(pitch => pitch.BatHand);

            // This calls the base version directly because this class's override is empty. An
            // empty sequence is enough, since BuildDistinctValues ignores its input.
            base.CreateFacets(Enumerable.Empty<IMultiGameAtBatEvent>());

            // Selection changes alter the short summary, so bound views are told to refresh it.
            Selected.Changed
                .Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
        }

        public override string ShortSummary => base.ShortSummary ?? "";

        /// <summary>
        /// This is left empty, so new event data never rebuilds the fixed facets.
        /// </summary>
        public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
        {
        }

        protected override IEnumerable<Hand> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent> items)
        {
            yield return Hand.Right;
            yield return Hand.Left;
        }

        protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
        {
            if (selectionState == null)
                throw new ArgumentNullException(nameof(selectionState));

            selectionState.BatArms = Selected.ToArray();
        }

        protected override void LoadSelection(IDataFilterSelectionSource source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            SelectFrom(source.State.BatArms);
        }
    }
}
