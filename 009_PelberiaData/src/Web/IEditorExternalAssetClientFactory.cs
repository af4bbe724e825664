using Pelberia.Asset.ExternalAssetService.Client;

namespace Pelberia.Data.Web;

/// <summary>
/// A factory to create the external asset client.
/// </summary>
public interface IEditorExternalAssetClientFactory
{
  /// <summary>
  /// Each call returns a new external asset API client.
  /// </summary>
  IExternalAssetApi Create();
}
