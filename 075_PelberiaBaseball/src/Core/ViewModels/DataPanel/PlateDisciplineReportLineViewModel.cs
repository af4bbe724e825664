/*
 * Wraps one plate discipline result as a report row: it re-raises a MeasureVelocity change notice
 * whenever the localization state reports a new velocity unit, decides per column whether pitch
 * video can be shown, and fetches those video assets through the owning report's data provider.
 */
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel
{
    public sealed class PlateDisciplineReportLineViewModel : ReportLineViewModel<PlateDisciplineReport, PlateDisciplineReportResult>
    {
        private readonly ILocalizationStateProvider _localizationStateProvider;
        private readonly ILocalizationService _localization;

        public PlateDisciplineReportLineViewModel(ReportViewModel<PlateDisciplineReport> report, PlateDisciplineReportResult model, ILocalizationStateProvider localizationStateProvider, ILocalizationService localization)
            : base(report, model)
        {
            _localizationStateProvider = localizationStateProvider ?? throw new ArgumentNullException(nameof(localizationStateProvider));
            _localization = localization ?? throw new ArgumentNullException(nameof(localization));

            // The listener is disposed with this row, so it lives only as long as the row; raising
            // PropertyChanged makes bindings re-read the unit from the localization service.
            _localizationStateProvider.CurrentMeasureVelocityChanged.Listen(this, () => this.RaisePropertyChanged(nameof(MeasureVelocity))).DisposeWith(this);
        }

        public MeasureVelocity MeasureVelocity => _localization.MeasureVelocity;

        #region ReportLineViewModel
        protected override bool CanShowVideo(object column)
        {
            if (Model == null || column == null)
            {
                return false;
            }

            // Video is offered only when the result holds at least one entry for that column; the
            // column object must be a PlateDisciplineReportColumn or the cast throws.
            return Model[(PlateDisciplineReportColumn)column].Count > 0;
        }

        protected override Task<IEnumerable<VideoAsset>> GetPitchAssets(DataFilter filter, object column)
        {
            // The report kind, this row's result and the column together select the assets,
            // filtered by the given data filter.
            return Report.DataProvider.Assets.GetPitchAssets(filter, DataPanelReports.PlateDiscipline, Model, (PlateDisciplineReportColumn)column);
        }
        #endregion
    }
}
