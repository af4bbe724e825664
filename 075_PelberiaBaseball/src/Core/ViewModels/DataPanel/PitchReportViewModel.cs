/*
 * Shows a pitching report as a list of delivery rows that can be expanded to reveal pitch-type
 * rows beneath them. When a report model arrives, the list is rebuilt either from the top-level
 * results or from a saved snapshot of the visible rows. Each expand or collapse then inserts or
 * removes child rows and rewrites that snapshot, so the list's layout is kept on the model between
 * loads.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Common.Services;
using ReactiveUI;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel
{
    public sealed class PitchReportViewModel : ReportViewModel<DesiPitchingReport>
    {
        /// <summary>
        /// Change tracking is enabled so that item property changes, including IsExpanded, reach
        /// ItemChanged.
        /// </summary>
        public IReactiveList<PitchReportLineViewModel> Results { get; } =
            new ReactiveList<PitchReportLineViewModel> { ChangeTrackingEnabled = true };

        public PitchReportViewModel(IDataService dataProvider, INavigationStateProvider navigationStateProvider,
            INotificationService notificationService, IDataPanelStateProvider dataPanelState,
            IDataFilterStateProvider dataFilterState) :
            base(dataProvider, navigationStateProvider, notificationService, dataPanelState, dataFilterState)
        {
            // Rows are inserted or removed before the snapshot is saved, so the snapshot reflects
            // the list after the change.
            Results.ItemChanged.Where(e => e.PropertyName == nameof(PitchReportLineViewModel.IsExpanded)).Subscribe(e =>
            {
                OnExpanded(e.Sender, e.Sender.IsExpanded);
                SaveResults();
            });
        }

        public override void SetModel(object model)
        {
            // Other model types are ignored and the current model stays in place.
            if(model is not DesiPitchingReport) return;
            base.SetModel(model);
        }

        protected override void OnModelChanged()
        {
            base.OnModelChanged();
            if(Model == null) return;
            InitResults();
        }

        private void InitResults()
        {
            Results.Clear();
            // With no snapshot, only rows without the PitchType flag are shown, sorted by delivery
            // row and all collapsed.
            if(!Model.SavedResults.Any())
            {
                Results.AddRange(Model.Results.Where(r => (r.ResultType & PlayerPitchTypeReportResult.PitchType) == 0).OrderBy(r => r.PitchDeliveryRow).Select(r => new PitchReportLineViewModel(this, r)));
                return;
            }
            using(Results.SuppressChangeNotifications())
            {
                // Rows are restored in snapshot order. Each saved entry adds every current result
                // equal to it on all seven key fields, so one entry can yield several rows or
                // none.
                Model.SavedResults.DoNow(d =>
                {
                    Model.Results.Where(w => w.PitchReportId == d.PitchReportId &&
                                             w.PitchDeliveryRow == d.PitchDeliveryRow &&
                                             w.PitchDelivery == d.PitchDelivery && w.MoundPosition == d.MoundPosition &&
                                             w.SlideStepOrLegKick == d.SlideStepOrLegKick &&
                                             w.ArmReleaseAngle == d.ArmReleaseAngle &&
                                             w.PitchType == d.PitchType).DoNow(dd => Results.Add(new PitchReportLineViewModel(this, dd)));
                });
                // A row counts as expanded when the snapshot holds a pitch-type entry for its
                // delivery row. The matching child rows were already added in the step above.
                Results.DoNow(d =>
                {
                    d.IsExpanded = Model?.SavedResults.Where(r => Equals(r.PitchDeliveryRow, d.Model.PitchDeliveryRow) && (r.ResultType & PlayerPitchTypeReportResult.PitchType) > 0).Any() == true;
                });
            }
        }

        private void SaveResults()
        {
            // The snapshot is replaced with the models of the visible rows, in display order.
            Model.SavedResults.Clear();
            Model.SavedResults.AddRange(Results.Select(s => s.Model));
        }
        
        private void OnExpanded(PitchReportLineViewModel viewModel, bool expanded)
        {
            // Pitch-type child rows have no children of their own.
            if (viewModel.IsPitchType) return;
            int index = Results.IndexOf(viewModel);
            if (index == -1) return;
            if (viewModel.IsExpanded)
            {
                // Children that share the parent's delivery row are inserted directly below the
                // parent.
                Results.InsertRange(index + 1, Model.Results.Where(r => Equals(r.PitchDeliveryRow, viewModel.Model.PitchDeliveryRow) && (r.ResultType & PlayerPitchTypeReportResult.PitchType) > 0).OrderBy(r => viewModel.Model).Select(r => new PitchReportLineViewModel(this, r)));
                return;
            }
            // Collapsing assumes the children sit directly after the parent. For example, a parent
            // at index 2 with three pitch-type children removes the rows at indices 3 to 5.
            int count = Results.Count(vm => Equals(vm.Model.PitchDeliveryRow, viewModel.Model.PitchDeliveryRow) && (vm.Model.ResultType & PlayerPitchTypeReportResult.PitchType) > 0);
            Results.RemoveRange(index + 1, count);
        }
    }
}
