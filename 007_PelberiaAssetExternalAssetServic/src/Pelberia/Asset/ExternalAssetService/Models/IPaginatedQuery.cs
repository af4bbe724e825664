/*
 * Read-only Skip, Take and Sort shared by the list requests.
 */
namespace Pelberia.Asset.ExternalAssetService.Models
{
    public interface IPaginatedQuery
    {
        int? Skip { get; }

        int? Take { get; }

        string Sort { get; }
    }
}
