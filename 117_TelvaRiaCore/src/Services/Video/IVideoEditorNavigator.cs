/*
 * Opens the video editor in three ways: from a report row with a composite filter, from a ready
 * expression string, or from a row with selected tag placeholders. Each way also takes a
 * FiltrationStatistic.
 */
using System.Collections.Generic;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.Services.Video;

public interface IVideoEditorNavigator
{
    void GoToVideoEditor(IReportRow reportRow, FiltrationStatistic filtrationStatistic, ICompositeFilter compositeFilter, PossessionReportId reportDescriptor = null);
    /// <summary>
    /// Here the report descriptor must be given, while the two row-based overloads default it to
    /// null.
    /// </summary>
    void GoToVideoEditor(string reportExpression, PossessionReportId reportDescriptor, FiltrationStatistic filtrationStatistic);

    void GoToVideoEditor(
        IReportRow row,
        FiltrationStatistic filtrationStatistic,
        IReadOnlyCollection<TagPlaceholder> selectedTags,
        ICompositeFilter compositeFilter,
        PossessionReportId reportDescriptor = null);
}
