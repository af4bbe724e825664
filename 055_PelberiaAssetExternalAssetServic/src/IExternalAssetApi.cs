namespace Pelberia.Asset.ExternalAssetService.Client
{
    /// <summary>
    /// The external asset service's API as one Refit client; callers use it as the Bralavan API.
    /// </summary>
    public interface IExternalAssetApi : IBralavanApi
    {
    }
}
