/*
 * Builds the rows of the averages report. Each model change lists one summary row per player,
 * sorted by player. Expanding a player row inserts that player's pitch-type rows directly beneath
 * it, and collapsing removes them. Change tracking on Results is what surfaces a row's IsExpanded
 * change through ItemChanged. The constructor filters that stream and routes it to OnExpanded.
 * Expansion reads from Model.Results, so it depends on a report model having been set.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel
{
    public sealed class AveragesReportViewModel : ReportViewModel<AveragesReport>
    {
        private readonly IConfigurationProvider _configurationProvider;

        /// <summary>
        /// ChangeTrackingEnabled makes ItemChanged fire for property changes on contained rows;
        /// without it the expansion subscription in the constructor would never run.
        /// </summary>
        public IReactiveList<AveragesReportLineViewModel> Results { get; } = new ReactiveList<AveragesReportLineViewModel> { ChangeTrackingEnabled = true };

        public AveragesReportViewModel(IDataService dataProvider,
            INavigationStateProvider navigationStateProvider,
            INotificationService notificationService,
            IDataPanelStateProvider dataPanelState,
            IDataFilterStateProvider dataFilterState,
            IConfigurationProvider configurationProvider)
            : base(dataProvider, navigationStateProvider, notificationService, dataPanelState, dataFilterState)
        {
            _configurationProvider = configurationProvider ?? throw new ArgumentNullException(nameof(configurationProvider));

            Results
                .ItemChanged
                .Where(e => e.PropertyName == nameof(AveragesReportLineViewModel.IsExpanded))
                .Subscribe(e => OnExpanded(e.Sender, e.Sender.IsExpanded));
        }

        public override void SetModel(object? model)
        {
            // Models of any other type are ignored, leaving the current report in place instead of
            // passing it to the base.
            if (model is not AveragesReport)
            {
                return;
            }

            base.SetModel(model);
        }

        protected override void OnModelChanged()
        {
            base.OnModelChanged();

            if (Model == null)
            {
                return;
            }

            // Only results without the PitchType flag become initial rows; pitch-type results
            // appear later through OnExpanded.
            var results = Model
                .Results
                .Where(r => !r.ResultType.HasFlag(PlayerPitchTypeReportResult.PitchType))
                .OrderBy(r => r.Player)
                .Select(r => new AveragesReportLineViewModel(this, r));

            // Clearing drops every row, including expanded pitch-type children, so a new model
            // always starts fully collapsed.
            Results.Clear();
            Results.AddRange(results);
        }

        private void OnExpanded(AveragesReportLineViewModel viewModel, bool expanded)
        {
            // Pitch-type rows are children, not parents, so toggling them does nothing here.
            if (viewModel.IsPitchType)
            {
                return;
            }

            int index = Results.IndexOf(viewModel);

            if (viewModel.IsExpanded)
            {
                var results = Model.Results
                    .Where(r => Equals(r.Player, viewModel.Model.Player) && r.ResultType.HasFlag(PlayerPitchTypeReportResult.PitchType))
                    .OrderBy(r => r.PitchType.GetTypeSortIndex(_configurationProvider.IsBaseball))
                    .ThenBy(t => t.PitchType)
                    .Select(r => new AveragesReportLineViewModel(this, r));

                // Pitch-type rows go directly below their player row, ordered by the sort index for
                // the configured sport, then by pitch type.
                Results.InsertRange(index + 1, results);
            }
            else
            {
                // Collapse counts the player's pitch-type rows now in the list and removes that
                // many right after the player row. This relies on them sitting contiguously there,
                // as InsertRange placed them. Example: a player row at index 3 with 4 pitch-type
                // rows at 4 to 7 gives RemoveRange(4, 4).
                var count = Results.Count(vm => Equals(vm.Model.Player, viewModel.Model.Player) && vm.Model.ResultType.HasFlag(PlayerPitchTypeReportResult.PitchType));
                Results.RemoveRange(index + 1, count);
            }
        }
    }
}
