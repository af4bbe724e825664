/*
 * Bundles the report provider, the expressions factory and the current composite filter behind one
 * object.
 */
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters;

namespace TelvaRia.Core.Services.Reporting;

public class ReportProviderFacade : IReportProviderFacade
{
    private readonly ITagReportsStateProvider _tagReportsStateProvide;

    public ReportProviderFacade(IReportProvider reportProvider, IReportExpressionsFactory reportExpressionsFactory, ITagReportsStateProvider tagReportsStateProvide)
    {
        _tagReportsStateProvide = tagReportsStateProvide;
        ReportExpressionsFactory = reportExpressionsFactory;
        ReportProvider = reportProvider;
    }

    public IReportProvider ReportProvider { get; }
    public IReportExpressionsFactory ReportExpressionsFactory { get; }
    /// <summary>
    /// Read anew on each access, so it reflects the state provider's current filter, or its
    /// default, at that moment.
    /// </summary>
    public ICompositeFilter CompositeFilter => _tagReportsStateProvide.CompositeFilter.GetCurrentOrDefault();
}
