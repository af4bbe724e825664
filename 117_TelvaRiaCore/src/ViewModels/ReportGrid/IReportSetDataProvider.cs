/*
 * Provides report data for a report set. RefreshReportData works from a composite filter,
 * GetReportData returns a tagging report for a filter and a set of tags, and ClearData takes no
 * input. DataRefreshing is a Unit stream, so it signals only that a refresh is happening and
 * carries no payload.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading.Tasks;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Reporting;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels.ReportGrid;

public interface IReportSetDataProvider : IDisposableParent, IDisposable
{
    IObservable<Unit> DataRefreshing { get; }
    void ClearData();

    Task RefreshReportData(ICompositeFilter compositeFilter);
    Task<TaggingReport> GetReportData(ICompositeFilter compositeFilter, IReadOnlyCollection<TagPlaceholder> tags);
}
