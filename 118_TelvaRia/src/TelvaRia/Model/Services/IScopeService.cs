/*
 * Yes-or-no access checks, one per feature area, plus one for any basketball access.
 */
namespace TelvaRia.Model.Services;

public interface IScopeService
{
    bool HasMGSCAccess();
    bool HasPCLAAccess();
    bool HasPCLABuilderAccess();
    bool HasLegacyPCLAAccess();
    bool HasLineupAccess();
    bool HasCustomerTagsAccess();
    bool HasFiltrationAccess();
    bool HasAnyBasketballAccess();

}
