/*
 * Builds and maintains the flat list of rows for a plate discipline report, where top-level rows
 * can expand into rows whose ResultType carries the PitchType flag, placed directly beneath them.
 * On each model change Results is rebuilt, either from the model's top-level results, filtered and
 * sorted, or from previously saved rows. Change tracking on Results turns row changes to
 * IsExpanded, IsSelectedZone and IsSelectedAvgSlgBabip into inserted, removed or replaced rows.
 * After each such change the row models are copied back into Model.SavedResults, so the same
 * layout is restored on the next rebuild.
 */
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DatePanel;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common.Services;
using System;
using System.Linq;
using System.Reactive.Linq;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel
{
    public sealed class PlateDisciplineReportViewModel : ReportViewModel<PlateDisciplineReport>
    {
        private readonly ILocalizationStateProvider _localizationStateProvider;
        private readonly ILocalizationService _localization;
        private readonly IConfigurationProvider _configurationProvider;

        public PlateDisciplineReportViewModel(IDataService dataProvider, INavigationStateProvider navigationStateProvider, INotificationService notificationService, IDataPanelStateProvider dataPanelState, IDataFilterStateProvider dataFilterState, ILocalizationStateProvider localizationStateProvider, ILocalizationService localization, IConfigurationProvider configurationProvider)
            : base(dataProvider, navigationStateProvider, notificationService, dataPanelState, dataFilterState)
        {
            _localizationStateProvider = localizationStateProvider ?? throw new ArgumentNullException(nameof(localizationStateProvider));
            _localization = localization ?? throw new ArgumentNullException(nameof(localization));
            _configurationProvider = configurationProvider ?? throw new ArgumentNullException(nameof(configurationProvider));

            // Each handler first applies the change to Results and then saves, so SavedResults
            // reflects the list after the change.
            Results.ItemChanged
                .Where(e => e.PropertyName == nameof(PlateDisciplineReportLineViewModel.IsExpanded))
                .Subscribe(e =>
                {
                    OnExpanded(e.Sender);

                    SaveResults();
                });
            Results.ItemChanged
                .Where(e => e.PropertyName == nameof(PlateDisciplineReportLineViewModel.IsSelectedZone))
                .Subscribe(e =>
                {
                    OnReplaceRowsAll(e.Sender, e.Sender.IsSelectedZone);

                    SaveResults();
                });
            Results.ItemChanged
                .Where(e => e.PropertyName == nameof(PlateDisciplineReportLineViewModel.IsSelectedAvgSlgBabip))
                .Subscribe(e =>
                {
                    OnReplaceRowsAvgSlgBabip(e.Sender, e.Sender.IsSelectedAvgSlgBabip);

                    SaveResults();
                });
        }

        public MeasureVelocity MeasureVelocity => _localization.MeasureVelocity;

        /// <summary>
        /// ChangeTrackingEnabled makes ItemChanged fire for property changes on rows already in the
        /// list; the constructor subscriptions depend on it.
        /// </summary>
        public IReactiveList<PlateDisciplineReportLineViewModel> Results { get; } = new ReactiveList<PlateDisciplineReportLineViewModel> { ChangeTrackingEnabled = true };

        public override void SetModel(object model)
        {
            // Models of any other type are ignored without error, leaving the current model and
            // rows unchanged.
            if (!(model is PlateDisciplineReport))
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

            InitResults();
        }

        private void InitResults()
        {
            // Rows are rebuilt from scratch on every model change.
            Results.Clear();

            // With nothing saved, only unflagged rows are shown, those with the most pitches
            // first; on ties the Overall row comes first (sort key -1), and other pitch types
            // follow their sort index, which depends on the IsBaseball setting.
            if (!Model.SavedResults.Any())
            {
                Results.AddRange(Model.Results
                    .Where(r => (r.ResultType & PlayerPitchTypeReportResult.PitchType) == 0).OrderByDescending(r => r.Pitches.Count).ThenBy(t => t.ReportPitchType == ReportPitchType.Overall ? -1 : ((PitchType)t.ReportPitchType).GetTypeSortIndex(_configurationProvider.IsBaseball))
                    .Select(r => new PlateDisciplineReportLineViewModel(this, r, _localizationStateProvider, _localization)));
            }
            else
            {
                // Saved rows come back in their saved order, including any detail rows that were
                // open.
                Results.AddRange(Model.SavedResults.Select(r => new PlateDisciplineReportLineViewModel(this, r, _localizationStateProvider, _localization)));          
                // Suppressing notifications keeps these IsExpanded assignments from being handled
                // as user expansions, which would insert detail rows again beside the restored
                // ones.
                using (Results.SuppressChangeNotifications())
                {
                    // A row counts as expanded when a saved flagged result shares its
                    // ReportPitchType and is either in the Strike zone or in the Ball zone with
                    // Called, Swing or Contact selected; for example, a saved Ball/Swing row marks
                    // every row of that pitch type as expanded.
                    Results.DoNow(d =>
                                d.IsExpanded = Model.SavedResults.Where(w => object.Equals(w.ReportPitchType, d.Model.ReportPitchType) &&
                                                                       (w.ResultType & PlayerPitchTypeReportResult.PitchType) > 0 &&
                                                                       (w.SelectedZone == ZoneAvg.Strike || (w.SelectedZone == ZoneAvg.Ball &&
                                                                        (w.SelectedAvgSlgBabip == ZoneAvg.Called ||
                                                                         w.SelectedAvgSlgBabip == ZoneAvg.Swing ||
                                                                         w.SelectedAvgSlgBabip == ZoneAvg.Contact)))
                                                            ).Any());
                }
            }
        }

        private void SaveResults()
        {
            // SavedResults is replaced wholesale, so it holds the exact visible order that
            // InitResults restores.
            Model.SavedResults.Clear();
            Model.SavedResults.AddRange(Results.Select(s => s.Model));
        }

        private void OnExpanded(PlateDisciplineReportLineViewModel viewModel)
        {
            // Only rows that do not report IsPitchType expand or collapse.
            if (viewModel.IsPitchType)
            {
                return;
            }

            var index = Results.IndexOf(viewModel);
            if (viewModel.IsExpanded)
            {
                // Expanding inserts, right below the row, the flagged Strike-zone results of the
                // same ReportPitchType with All or Called selected, ordered by ZoneAvg, so a
                // freshly expanded row always starts on Strike.
                Results.InsertRange(index + 1, Model.Results
                                .Where(r => object.Equals(r.ReportPitchType, viewModel.Model.ReportPitchType) &&
                                            (r.ResultType & PlayerPitchTypeReportResult.PitchType) > 0 &&
                                            r.SelectedZone == ZoneAvg.Strike &&
                                            (r.SelectedAvgSlgBabip == ZoneAvg.All ||
                                             r.SelectedAvgSlgBabip == ZoneAvg.Called)
                                ).OrderBy(r => r.ZoneAvg).Select(r => new PlateDisciplineReportLineViewModel(this, r, _localizationStateProvider, _localization)));
            }
            else
            {
                // Collapsing counts every flagged row sharing the ReportPitchType and removes that
                // many rows after the parent, relying on those rows sitting directly below it.
                var count = Results.Count(vm => object.Equals(vm.Model.ReportPitchType, viewModel.Model.ReportPitchType) && (vm.Model.ResultType & PlayerPitchTypeReportResult.PitchType) > 0);
                Results.RemoveRange(index + 1, count);
            }
        }

        private void OnReplaceRowsAll(PlateDisciplineReportLineViewModel viewModel, ZoneAvg zone)
        {
            if (!viewModel.IsPitchType)
            {
                return;
            }

            var index = Results.IndexOf(viewModel);
            if (index == -1)
            {
                return;
            }

            // Nothing changes when the zone is already selected or when the row above is itself a
            // pitch-type row, so only the first detail row under a parent reacts to a zone switch.
            if (viewModel.Model.SelectedZone.Equals(zone) ||
                Results[index - 1].IsPitchType)
            {
                return;
            }

            // Both detail rows are replaced by new rows for the new zone: the first uses All, and
            // the second keeps the selection read from the existing second row; Single throws
            // unless exactly one result matches.
            Results[index] = new PlateDisciplineReportLineViewModel(this, Model.Results.Single(r => object.Equals(r.ReportPitchType, viewModel.Model.ReportPitchType) && r.SelectedZone == zone && r.SelectedAvgSlgBabip == ZoneAvg.All), _localizationStateProvider, _localization);
            Results[index + 1] = new PlateDisciplineReportLineViewModel(this, Model.Results.Single(r => object.Equals(r.ReportPitchType, viewModel.Model.ReportPitchType) && r.SelectedZone == zone && r.SelectedAvgSlgBabip == Results[index + 1].IsSelectedAvgSlgBabip), _localizationStateProvider, _localization);
        }

        private void OnReplaceRowsAvgSlgBabip(PlateDisciplineReportLineViewModel viewModel, ZoneAvg avgSlgBabip)
        {
            if (!viewModel.IsPitchType)
            {
                return;
            }

            var index = Results.IndexOf(viewModel);
            if (index == -1)
            {
                return;
            }

            // Only the second detail row under a parent reacts, and only when its model is not All
            // and the new value equals the row's current selection.
            if (viewModel.Model.SelectedAvgSlgBabip == ZoneAvg.All ||
                !viewModel.IsSelectedAvgSlgBabip.Equals(avgSlgBabip) ||
                Results[index - 2].IsPitchType)
            {
                return;
            }

            // Unlike a zone switch, the row object is kept and only its Model is swapped for the
            // result matching the zone of the row above and the new selection.
            Results[index].Model = Model.Results.Single(r => object.Equals(r.ReportPitchType, viewModel.Model.ReportPitchType) && r.SelectedZone == Results[index - 1].Model.SelectedZone && r.SelectedAvgSlgBabip == avgSlgBabip);
        }
    }
}
