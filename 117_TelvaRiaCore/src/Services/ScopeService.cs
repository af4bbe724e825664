using TelvaRia.Model.Constants;
using TelvaRia.Model.Services;

namespace TelvaRia.Core.Services;

/// <summary>
/// Reads the signed-in user's scopes: a feature is open when the user holds its scope, and nothing
/// is open without a signed-in user.
/// </summary>
public class ScopeService : IScopeService
{
    private readonly IAuthenticationService _authenticationService;

    public ScopeService(IAuthenticationService authenticationService)
    {
        _authenticationService = authenticationService;
    }

    public bool HasMGSCAccess() => Has(ScopesConstants.MultiGameShotChartAccess);

    public bool HasPCLAAccess() => Has(ScopesConstants.PlayCallLineupAnalysisAccess);

    // The PCLA report builder has no scope of its own: it comes with the PCLA scope.
    public bool HasPCLABuilderAccess() => HasPCLAAccess();

    public bool HasLegacyPCLAAccess() => Has(ScopesConstants.LegacyPclaAccess);

    public bool HasLineupAccess() => Has(ScopesConstants.LineupAccess);

    public bool HasCustomerTagsAccess() => Has(ScopesConstants.CustomerTagAccess);

    public bool HasFiltrationAccess() => Has(ScopesConstants.FiltrationAccess);

    public bool HasAnyBasketballAccess() => HasMGSCAccess() || HasPCLAAccess() || HasLegacyPCLAAccess();

    private bool Has(string scope) => _authenticationService.CurrentUser?.Scopes.Contains(scope) ?? false;
}
