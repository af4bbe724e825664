/*
 * Groups the report provider, the expressions factory and the composite filter as three read-only
 * properties.
 */
using TelvaRia.Core.ViewModels.Filters;

namespace TelvaRia.Core.Services.Reporting;

public interface IReportProviderFacade
{
    IReportProvider ReportProvider { get; }
    IReportExpressionsFactory ReportExpressionsFactory { get; }
    ICompositeFilter CompositeFilter { get; }
}
