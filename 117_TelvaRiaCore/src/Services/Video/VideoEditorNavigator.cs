/*
 * Turns a report row and its filters into a video editor context and publishes it on the
 * navigation state's GoToVideoEditor channel, leaving the launch to whatever listens there. Both
 * row-based overloads build a report expression with the expressions factory and default the
 * report descriptor to the row's ReportId. Both then end in the string-based overload, which
 * creates and sends the context.
 */
using System.Collections.Generic;
using System.Linq;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services.Reporting;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Games;
using TelvaRia.Model.Reporting;
using TelvaRia.Model.Services;
using TelvaRia.Core.StateProviders;
using Pelberia.Common;

namespace TelvaRia.Core.Services.Video
{
    public class VideoEditorNavigator : IVideoEditorNavigator
    {
        private readonly IAppNavigationStateProvider _navigationStateProvider;
        private readonly IReportExpressionsFactory _reportExpressionsFactory;
        private readonly IDataProvider _dataProvider;
        private readonly IMessageBoxService _messageBoxService;

        public VideoEditorNavigator(IAppNavigationStateProvider navigationStateProvider, IReportExpressionsFactory expressionsFactory, IDataProvider dataProvider,
            IMessageBoxService messageBoxService)
        {
            _navigationStateProvider = navigationStateProvider;
            _reportExpressionsFactory = expressionsFactory;
            _dataProvider = dataProvider;
            _messageBoxService = messageBoxService;
        }

        public void GoToVideoEditor(IReportRow reportRow, FiltrationStatistic filtrationStatistic, ICompositeFilter compositeFilter, 
            PossessionReportId? reportDescriptor = default) 
        {
            // The result of IsPbpsStatistic on the filtration statistic is passed to the factory
            // as a flag when the expression is built.
            var reportExpression = _reportExpressionsFactory
                .GetExpressionForVideoPlayer(compositeFilter, reportRow, filtrationStatistic.IsPbpsStatistic());

            // A descriptor passed by the caller wins; otherwise the row's own report ID is used.
            reportDescriptor ??= reportRow.ReportId;

            GoToVideoEditor(reportExpression, reportDescriptor, filtrationStatistic);
        }

        public void GoToVideoEditor(string reportExpression, PossessionReportId reportDescriptor, FiltrationStatistic filtrationStatistic)
        {
            var context = new VideoEditorContext(reportExpression, reportDescriptor, filtrationStatistic);
            // Sending the context only publishes it, and nothing here waits for the editor.
            _navigationStateProvider.GoToVideoEditor.Send(context);
        }

        /// <summary>
        /// Used for advanced filtration statistic reports search.
        /// </summary>
        /// <param name="selectedTags">Tags, selected by user.</param>
        public void GoToVideoEditor(IReportRow row, FiltrationStatistic filtrationStatistic, IReadOnlyCollection<TagPlaceholder> selectedTags, 
            ICompositeFilter compositeFilter, PossessionReportId? reportDescriptor = default)
        {
            reportDescriptor ??= row.ReportId;

            // Only the generation stage flags set on the row decide which selected tags go into
            // the expression.
            var selectedStageTypes = row.Model.GenerationStageTypes.GetSelectedFlags<ReportGenerationStageType>();

            // For each selected stage, every tag whose stage type contains that flag is taken. A
            // tag matching two selected stages appears twice, and the sequence is materialized
            // into an array before being passed on.
            var expectedTags = selectedStageTypes
                .SelectMany(stageType => selectedTags.Where(p => p.GenerationStageType.HasFlag(stageType)));

            var reportExpression = _reportExpressionsFactory.GetExpressionForVideoPlayer(compositeFilter, row, expectedTags.ToArray(), 
                filtrationStatistic.IsPbpsStatistic());

            GoToVideoEditor(reportExpression, reportDescriptor, filtrationStatistic);
        }
    }
}
