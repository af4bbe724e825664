/*
 * Presents a count report as an expandable per-player list. Collapsed parent rows are the
 * non-pitch-type results, sorted by player. Expanding a player inserts that player's pitch-type
 * results directly below it, and collapsing removes them. Each toggle stores the visible rows in
 * the model's saved results. Setting the model again rebuilds that layout, so expansion survives
 * re-creation of the view model.
 */
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common.Services;
using System;
using System.Linq;
using System.Reactive.Linq;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel
{
    public sealed class CountReportViewModel : ReportViewModel<CountReport>
    {
        /// <summary>
        /// Supplies the IsBaseball switch that picks the pitch-type sort order for child rows.
        /// </summary>
        private readonly IConfigurationProvider _configurationProvider;
        /// <summary>
        /// Change tracking must stay enabled so ItemChanged reports IsExpanded flips.
        /// </summary>
        public IReactiveList<CountReportLineViewModel> Results { get; } = new ReactiveList<CountReportLineViewModel> { ChangeTrackingEnabled = true };

        public CountReportViewModel(IDataService dataProvider, INavigationStateProvider navigationStateProvider, INotificationService notificationService, IDataPanelStateProvider dataPanelState, IDataFilterStateProvider dataFilterState, IConfigurationProvider configurationProvider)
            : base(dataProvider, navigationStateProvider, notificationService, dataPanelState, dataFilterState)
        {
            _configurationProvider = configurationProvider ?? throw new ArgumentNullException(nameof(configurationProvider));
            // Reshape first, then save, so the snapshot matches the rows just shown.
            Results.ItemChanged.Where(e => e.PropertyName == nameof(CountReportLineViewModel.IsExpanded))
                              .Subscribe(e =>
                              {
                                  OnExpanded(e.Sender, e.Sender.IsExpanded);
                                  SaveResults();
                              });
        }

        public override void SetModel(object model)
        {
            // A model of another type is ignored, keeping the previous model.
            if (!(model is CountReport countReport))
            {
                return;
            }

            base.SetModel(countReport);
        }

        protected override void OnModelChanged()
        {
            base.OnModelChanged();
            if (Model is null)
            {
                return;
            }

            InitResults();
        }

        private void InitResults()
        {
            Results.Clear();
            if (!Model.SavedResults.Any())
            {
                // Default layout when nothing was saved: one collapsed row per non-pitch-type
                // result, ordered by player.
                Results.AddRange(Model.Results.Where(r => !r.ResultType.HasFlag(PlayerPitchTypeReportResult.PitchType)).OrderBy(r => r.Player).Select(r => new CountReportLineViewModel(this, r)));
                return;
            }

            using (Results.SuppressChangeNotifications())
            {
                // Saved entries are matched on report id, player, pitch type and result type, in
                // saved order. Unmatched entries are dropped, and multiple matches each add a row.
                Model.SavedResults.DoNow(d => Model.Results.Where(w => w.PitchReportId == d.PitchReportId && w.Player == d.Player && w.PitchType == d.PitchType && w.ResultType == d.ResultType).DoNow(dd => Results.Add(new CountReportLineViewModel(this, dd))));
                // Expanded state is recomputed from the snapshot, because saved models hold no
                // IsExpanded flag.
                Results.DoNow(RestoreExpanded);
            }
        }

        /// <summary>
        /// A child of row d is any pitch-type result for the same player. Expanding, collapsing and
        /// restoring share this one test, so it decides which rows each of them touches.
        /// </summary>
        private static bool GetSubRows(CountReportLineViewModel d, CountReportResult r) => object.Equals(r.Player, d.Model.Player) && r.ResultType.HasFlag(PlayerPitchTypeReportResult.PitchType);

        private void SaveResults()
        {
            Model.SavedResults.Clear();
            Model.SavedResults.AddRange(Results.Select(s => s.Model));
        }

        private void OnExpanded(CountReportLineViewModel viewModel, bool expanded)
        {
            if (viewModel.IsPitchType)
            {
                return;
            }

            var index = Results.IndexOf(viewModel);
            if (index == -1)
            {
                return;
            }

            if (viewModel.IsExpanded)
            {
                // Children are ordered by descending total count, and ties fall back to the
                // configured pitch-type order. For example, totals 5, 9 and 9 appear as 9, 9, 5,
                // with the two 9s ordered by sort index.
                Results.InsertRange(index + 1, Model.Results.Where(r => GetSubRows(viewModel, r)).OrderByDescending(r => r.Total.Count).ThenBy(t => t.PitchType.GetTypeSortIndex(_configurationProvider.IsBaseball)).Select(r => new CountReportLineViewModel(this, r)));
            }
            else
            {
                // Removes as many rows after the parent as there are matching children in the
                // list. This relies on expansion having placed them all contiguously right after
                // it.
                var count = Results.Count(vm => GetSubRows(viewModel, vm.Model));
                Results.RemoveRange(index + 1, count);
            }
        }

        /// <summary>
        /// Expanded when the snapshot contains any child for this row's player; a null model yields
        /// false.
        /// </summary>
        private void RestoreExpanded(CountReportLineViewModel d) => d.IsExpanded = Model?.SavedResults.Where(r => GetSubRows(d, r)).Any() == true;
    }
}
