/*
 * Drives the score filter's range facets and provides two commands tied to which player type the
 * score filter applies to.
 */
namespace Pelberia.Baseball.Core.ViewModels.DataFilters
{
    using System.Reactive;
    using System.Reactive.Linq;

    using ReactiveUI;

    using Services;

    using Pelberia.Baseball.Model.DataFilters;

    public sealed class ScoreDataFilterViewModel
        : RangeDataFilterViewModelBase<int>
    {        
        public ScoreDataFilterViewModel(
            IDataFilterStateProvider stateProvider)
            : base(stateProvider)
        {
            // The command is built from an observable that is true only while ApplyToPlayerType is
            // Pitcher, together with an empty action. It carries no logic of its own.
            this.ApplyToPitcherCommand = ReactiveCommandFactory.Create(
                this.WhenAnyValue(vm => vm.Model!.ScoreFilter.ApplyToPlayerType)
                    .Select(value => value == PlayerFilterType.Pitcher),
                () => { });

            this.ApplyToBatterCommand = ReactiveCommandFactory.Create(
               this.WhenAnyValue(vm => vm.Model!.ScoreFilter.ApplyToPlayerType)
                   .Select(value => value == PlayerFilterType.Batter),
               () => { });
        }

        internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.Score;

        /// <summary>
        /// Null when no model is loaded, so the base class gets no score ranges.
        /// </summary>
        protected override RangeFilterFacetGroup<int>? RangesParent => this.Model?.ScoreFilter.Ranges;

        public ReactiveCommand<Unit> ApplyToPitcherCommand { get; }

        public ReactiveCommand<Unit> ApplyToBatterCommand { get; }
    }
}
