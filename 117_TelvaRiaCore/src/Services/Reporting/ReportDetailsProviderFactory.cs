/*
 * Hands out the disabled, game and lineup report details providers, each built around the facade
 * given to this factory; every call creates a new provider instance.
 */
namespace TelvaRia.Core.Services.Reporting;

public class ReportDetailsProviderFactory : IReportDetailsProviderFactory
{
    private readonly IReportProviderFacade _reportProviderFacade;

    public ReportDetailsProviderFactory(IReportProviderFacade reportProviderFacade)
    {
        _reportProviderFacade = reportProviderFacade;
    }

    public IReportDetailsProvider GetDisabledProvider()
    {
        return new DisabledReportDetailsProvider(_reportProviderFacade);
    }

    public IReportDetailsProvider GetGameProvider()
    {
        return new GameReportDetailsProvider(_reportProviderFacade);
    }

    public IReportDetailsProvider GetLineupProvider()
    {
        return new LineupReportDetailsProvider(_reportProviderFacade);
    }
}
