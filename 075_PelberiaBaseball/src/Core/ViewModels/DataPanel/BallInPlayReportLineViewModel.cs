/*
 * Represents one row of the ball-in-play report. Like other report lines, it decides per column
 * whether video can be shown. It fetches pitch video assets through the report's data provider,
 * passing the row's result and the clicked column. It also exposes the current velocity unit and
 * re-raises MeasureVelocity whenever the localization state signals a unit change, so bound views
 * can reformat speeds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.DataPanel
{
    public sealed class BallInPlayReportLineViewModel : ReportLineViewModel<BallInPlayReport, BallInPlayReportResult>
    {
        private readonly ILocalizationStateProvider _localizationStateProvider;
        private readonly ILocalizationService _localization;

        public BallInPlayReportLineViewModel(ReportViewModel<BallInPlayReport> report,
            BallInPlayReportResult model,
            ILocalizationStateProvider localizationStateProvider,
            ILocalizationService localization)
            : base(report, model)
        {
            _localizationStateProvider = localizationStateProvider ?? throw new ArgumentNullException(nameof(localizationStateProvider));
            _localization = localization ?? throw new ArgumentNullException(nameof(localization));

            // The listener is registered with DisposeWith, so it is released when this row is
            // disposed.
            _localizationStateProvider.CurrentMeasureVelocityChanged.Listen(this, () =>
                this.RaisePropertyChanged(nameof(MeasureVelocity))).DisposeWith(this);
        }

        /// <summary>
        /// The unit is read from the localization service on each access; the notification raised
        /// in the constructor prompts bindings to read it again.
        /// </summary>
        public MeasureVelocity MeasureVelocity => _localization.MeasureVelocity;

        protected override bool CanShowVideo(object column)
        {
            // Video is available only with a model, a column, and a non-empty entry for that
            // column; a column of another type makes the cast throw.
            return Model != null && column != null && Model[(BallInPlayReportColumn)column].Count > 0;
        }

        protected override Task<IEnumerable<VideoAsset>> GetPitchAssets(DataFilter filter, object column)
        {
            // The request names the BallInPlay report kind together with this row's result and
            // column, so the provider can select the matching pitches.
            return Report.DataProvider.Assets.GetPitchAssets(filter, DataPanelReports.BallInPlay, Model, (BallInPlayReportColumn)column);
        }
    }
}
