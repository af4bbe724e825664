/*
 * Builds and maintains the flat row list of a bunt-attempts report as an expandable tree. Parent
 * rows are the results without the pitch-type flag. Expanding a parent inserts its pitch-type
 * results directly below it, and collapsing removes them. After every toggle the visible rows are
 * copied into the model's saved results. When the model is set again, that snapshot rebuilds the
 * same rows and expanded state instead of the default collapsed list.
 */
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Common.Services;
using System;
using System.Linq;
using System.Reactive.Linq;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel
{
    public sealed class BuntAttemptsReportViewModel : ReportViewModel<BuntAttemptsReport>
    {
        /// <summary>
        /// Change tracking must stay on, because the constructor relies on ItemChanged to see
        /// IsExpanded flips on the rows.
        /// </summary>
        public IReactiveList<BuntAttemptsReportLineViewModel> Results { get; } = new ReactiveList<BuntAttemptsReportLineViewModel> { ChangeTrackingEnabled = true };

        public BuntAttemptsReportViewModel(IDataService dataProvider, INavigationStateProvider navigationStateProvider, INotificationService notificationService, IDataPanelStateProvider dataPanelState, IDataFilterStateProvider dataFilterState)
            : base(dataProvider, navigationStateProvider, notificationService, dataPanelState, dataFilterState)
        {
            // Each IsExpanded toggle first reshapes the list and only then saves it, so the
            // snapshot holds the rows as they now appear.
            Results.ItemChanged.Where(e => e.PropertyName == nameof(BuntAttemptsReportLineViewModel.IsExpanded))
                              .Subscribe(e =>
                              {
                                  OnExpanded(e.Sender, e.Sender.IsExpanded);
                                  SaveResults();
                              });
        }

        public override void SetModel(object model)
        {
            // A model of any other type, or null, is ignored and the current model stays as it
            // was.
            var buntAttemptsReport = model as BuntAttemptsReport;
            if (buntAttemptsReport is null)
            {
                return;
            }

            base.SetModel(buntAttemptsReport);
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
            // With no saved snapshot the report opens collapsed: only parent rows, sorted by
            // bunt-attempts row.
            if (!Model.SavedResults.Any())
            {
                Results.AddRange(Model.Results.Where(r => !r.ResultType.HasFlag(PlayerPitchTypeReportResult.PitchType)).OrderBy(r => r.BuntAttemptsRow).Select(r => new BuntAttemptsReportLineViewModel(this, r)));
                return;
            }

            using (Results.SuppressChangeNotifications())
            {
                // Each saved entry is matched to current results on report id, bunt-attempts row
                // and outs row. The saved order is kept. An entry with no match disappears, and
                // one with several matches adds several rows.
                Model.SavedResults.DoNow(d => Model.Results.Where(w => w.PitchReportId == d.PitchReportId && w.BuntAttemptsRow == d.BuntAttemptsRow && w.OutsRow == d.OutsRow).DoNow(dd => Results.Add(new BuntAttemptsReportLineViewModel(this, dd))));
                // Re-derives IsExpanded for each rebuilt row from the snapshot, since the saved
                // models carry no expanded flag.
                Results.DoNow(RestoreExpanded);
            }
        }

        private void SaveResults()
        {
            Model.SavedResults.Clear();
            Model.SavedResults.AddRange(Results.Select(s => s.Model));
        }

        private void OnExpanded(BuntAttemptsReportLineViewModel viewModel, bool expanded)
        {
            if (viewModel.IsPitchType)
            {
                return;
            }

            var index = Results.IndexOf(viewModel);
            // A row that is no longer in the list has no place to insert or remove children.
            if (index == -1)
            {
                return;
            }

            if (viewModel.IsExpanded)
            {
                // For example, with rows [A(row 1), B(row 2)] and two row-1 pitch-type results at
                // outs 0 and 2, expanding A gives [A, A0, A2, B].
                Results.InsertRange(index + 1, Model.Results.Where(r => object.Equals(r.BuntAttemptsRow, viewModel.Model.BuntAttemptsRow) && r.ResultType.HasFlag(PlayerPitchTypeReportResult.PitchType)).OrderBy(r => r.OutsRow).Select(r => new BuntAttemptsReportLineViewModel(this, r)));
            }
            else
            {
                // Counts every pitch-type row in the list with the same bunt-attempts row. This
                // assumes they all sit directly after the parent, as expanding places them. In the
                // example the count is 2, so indices 1 and 2 are removed.
                var count = Results.Count(vm => object.Equals(vm.Model.BuntAttemptsRow, viewModel.Model.BuntAttemptsRow) && vm.Model.ResultType.HasFlag(PlayerPitchTypeReportResult.PitchType));
                Results.RemoveRange(index + 1, count);
            }
        }

        /// <summary>
        /// A row counts as expanded when the snapshot holds any pitch-type result with its
        /// bunt-attempts row; a null model gives false.
        /// </summary>
        private void RestoreExpanded(BuntAttemptsReportLineViewModel d) => d.IsExpanded = Model?.SavedResults.Where(r => object.Equals(r.BuntAttemptsRow, d.Model.BuntAttemptsRow) && r.ResultType.HasFlag(PlayerPitchTypeReportResult.PitchType)).Any() == true;
    }
}
