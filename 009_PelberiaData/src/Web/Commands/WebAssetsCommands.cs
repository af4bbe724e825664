using Pelberia.Client;
using Pelberia.Client.Data;
using Pelberia.Data.Commands;
using LanvaLix.Assets;

namespace Pelberia.Data.Web.Commands;

using Asset = LanvaLix.Assets.Asset;

/// <summary>
///     Handles asset commands via web using Synergy client.
/// </summary>
public class WebAssetsCommands(
    Func<CancellationToken, ISynergyClient> clientFactory,
    bool relyOnServiceGeneratedIds,
    Func<CancellationToken, CancellationToken> ctsFactory
) : IDataAssetsCommands
{
    /// <summary>
    ///     Creates an asset.
    /// </summary>
    public async Task Create(Asset asset)
    {
        var cancellation = ctsFactory(default);
        // The response is used directly as the new id; no failure check is made on create, update
        // or delete here.
        var response = await clientFactory(cancellation).Asset.Assets.Create(asset, cancellation);

        // Only when the service owns ids is the returned value written back onto the asset.
        if (relyOnServiceGeneratedIds)
        {
            asset.Id = response;
        }
    }

    /// <summary>
    ///     Deletes an asset by its unique identifier.
    /// </summary>
    public Task Delete(string id)
    {
        var cancellation = ctsFactory(default);
        return clientFactory(cancellation).Asset.Assets.Delete(id, cancellation);
    }

    /// <summary>
    ///     Updates an asset.
    /// </summary>
    public async Task Update(Asset asset)
    {
        var cancellation = ctsFactory(default);
        await clientFactory(cancellation).Asset.Assets.Update(asset, cancellation);
    }
}
