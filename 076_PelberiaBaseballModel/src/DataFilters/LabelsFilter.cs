/*
 * Filters at-bat events by the labels on their game. Facets are built from the distinct labels of
 * the games of the given events, or from saved labels when a selection is loaded. Each selection
 * change re-raises `ShortSummary`, and selection is saved into and restored from
 * `DataFilterSelectionState.Labels`.
 */
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Filtering;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters
{
    public sealed class LabelsFilter : DataFilterValueFacetGroup<EntityRefFilterInfo>
    {
        internal LabelsFilter()
        {
            Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, EntityRefFilterInfo>(IsFiltered));
            Selected.Changed.Subscribe(a => this.RaisePropertyChanged(nameof(ShortSummary)));
        }

        public override string Summary => $"\n{Master.Labels}: {base.Summary}";
        /// <summary>
        /// A null base summary becomes an empty string.
        /// </summary>
        public override string ShortSummary => base.ShortSummary ?? "";

        public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent> items, bool preserveSelection = false)
        {
            IEnumerable<EntityRefFilterInfo> values = BuildDistinctValues(items);
            base.CreateFacets(values, preserveSelection);
        }

        protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
        {
            ModelContract.RequiresArgumentNotNull(selectionState != null, nameof(selectionState));
            selectionState.Labels = [.. Selected];
        }

        protected override void LoadSelection(IDataFilterSelectionSource source)
        {
            ModelContract.RequiresArgumentNotNull(source != null, nameof(source));
            // With no saved labels, the method returns early and leaves the current facets and
            // selection as they are.
            if (source?.State?.Labels == null) return;
            // Facets are built from the saved labels themselves, so they exist for selection even
            // before any events have been loaded.
            CreateFacets(source.State.Labels);
            SelectFrom(source.State.Labels);
        }

        protected override IEnumerable<EntityRefFilterInfo> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent>? items)
        {
            if (items != null && Helpers.Any(items))
            {
                return items
                    .Where(g => g.AtBat.InningHalf.Inning.Game != null)
                    .SelectMany(g => g.AtBat.InningHalf.Inning.Game.Labels)
                    .Distinct()
                    .OrderBy(l => l.Name)
                    .Select(v => new EntityRefFilterInfo(v.Id, v.Name));
            }
            return [];
        }

        private static bool IsFiltered(IMultiGameAtBatEvent atBatEvent, EntityRefFilterInfo value)
        {
            ArgumentNullException.ThrowIfNull(atBatEvent);
            // Returns true when the event has no game, when its game has no labels, or when none
            // of its labels has the facet's id. It returns false only when the game carries that
            // label.
            if (atBatEvent.AtBat.InningHalf.Inning.Game == null) return true;
            if (atBatEvent.AtBat.InningHalf.Inning.Game.Labels.IsEmpty()) return true;
            return atBatEvent.AtBat.InningHalf.Inning.Game.Labels.All(l => l.Id != value.Id);
        }
    }
}
