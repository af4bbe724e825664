using Pelberia.Client;
using Pelberia.Client.Data;
using Pelberia.Data.Commands;
using LanvaLix.Editor;

namespace Pelberia.Data.Web.Commands;

/// <summary>
///     Handles generic item commands via web using Synergy client.
/// </summary>
public class WebGenericItemsCommands(
    Func<CancellationToken, ISynergyClient> clientFactory,
    Func<CancellationToken, CancellationToken> ctsFactory
) : IDataGenericItemsCommands
{
    /// <summary>
    ///     Creates an generic item.
    /// </summary>
    public async Task Create(GenericItem genericItem)
    {
        // A null name is replaced with empty before sending, and the caller's item is changed in
        // place.
        genericItem.Name ??= string.Empty;
        var cancellation = ctsFactory(default);
        var response = await clientFactory(cancellation)
            .Editor
            .GenericItemCommands
            .Create(genericItem, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(response, "creating generic item");
        // The server id always overwrites the item's id, with no relyOnServiceGeneratedIds switch
        // as in the asset and capture commands.
        genericItem.Id = response.Result!;
    }

    /// <summary>
    ///     Creates multiple generic items.
    /// </summary>
    public async Task Create(IEnumerable<GenericItem> genericItems)
    {
        // Null or empty input sends no request.
        if (genericItems == null || !genericItems.Any())
        {
            return;
        }

        var cancellation = ctsFactory(default);
        var newGenericItems = genericItems.ToList();
        // Names are normalized on the materialized list, so the same objects are sent and later
        // receive ids.
        foreach (var item in newGenericItems)
        {
            item.Name ??= string.Empty;
        }

        var response = await clientFactory(cancellation)
            .Editor
            .GenericItemCommands
            .Create(newGenericItems, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(response, "creating generic Items");

        var serverResactivityIds = response.Result.ToList();
        // Ids are copied back by position only if the server returned at least as many ids as
        // items were sent.
        if (newGenericItems.Count <= serverResactivityIds.Count)
        {
            for (var i = 0; i < newGenericItems.Count; i++)
            {
                newGenericItems[i].Id = serverResactivityIds[i];
            }
        }
    }

    /// <summary>
    ///     Updates an generic item.
    /// </summary>
    public async Task Update(GenericItem? genericItem)
    {
        if (genericItem == null)
        {
            return;
        }

        var cancellation = ctsFactory(default);
        var response = await clientFactory(cancellation)
            .Editor
            .GenericItemCommands
            .Update(genericItem, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(response, "updating generic item");
    }

    /// <summary>
    ///     Updates multiple generic items.
    /// </summary>
    public async Task Update(IEnumerable<GenericItem?>? genericItems)
    {
        // The sequence is forwarded as is; null elements inside it are not filtered.
        if (genericItems == null || !genericItems.Any())
        {
            return;
        }

        var cancellation = ctsFactory(default);
        var response = await clientFactory(cancellation)
            .Editor
            .GenericItemCommands
            .Update(genericItems!, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(response, "updating generic items");
    }

    /// <summary>
    ///     Deletes generic items by their identifiers.
    /// </summary>
    public async Task Delete(IEnumerable<string>? genericItemIds)
    {
        if (genericItemIds == null || !genericItemIds.Any())
        {
            return;
        }

        var cancellation = ctsFactory(default);
        // Delete returns no result to check here; the client throws on an error status, but drops
        // the body of a Bad Request.
        await clientFactory(cancellation)
            .Editor
            .GenericItemCommands
            .Delete(genericItemIds.ToList(), cancellation);
    }

    /// <summary>
    ///     Deletes an generic item by their identifier.
    /// </summary>
    public async Task Delete(string? genericItemId)
    {
        if (string.IsNullOrWhiteSpace(genericItemId))
        {
            return;
        }

        var cancellation = ctsFactory(default);
        await clientFactory(cancellation).Editor.GenericItemCommands.Delete(genericItemId, cancellation);
    }
}
