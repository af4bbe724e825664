/*
 * Reads asset records through the data provider, creates and deletes them through the data
 * commands, and handles local media through the hyper manager and the local storage path builder.
 * LoadAssets turns a null provider result into an empty list and any failure into null, so callers
 * can tell "no assets" from "loading failed". DeleteLocalAsync removes the asset's folder first
 * and then resets the hyper manager's local cache locator state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;
using Pelberia.Editor.Infrastructure.Services.Media.Lookup;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Serilog;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services.HyperAsset;
using Asset = LanvaLix.Assets.Asset;

/// <summary>
/// Asset records come from the data layer (the team's assets); local media is found and deleted
/// through the permanent local storage.
/// </summary>
public class AssetsSource : IAssetsSource
{
    private readonly IDataAssetsProvider _assetsProvider;
    private readonly IDataAssetsCommands _assetsCommands;
    private readonly IHyperManagerService _hyperManagerService;
    private readonly ILocalStoragePathBuilder _localStoragePathBuilder;

    public AssetsSource(IDataAssetsProvider assetsProvider, IDataAssetsCommands assetsCommands,
        IHyperManagerService hyperManagerService, ILocalStoragePathBuilder localStoragePathBuilder)
    {
        _assetsProvider = assetsProvider ?? throw new ArgumentNullException(nameof(assetsProvider));
        _assetsCommands = assetsCommands ?? throw new ArgumentNullException(nameof(assetsCommands));
        _hyperManagerService = hyperManagerService ?? throw new ArgumentNullException(nameof(hyperManagerService));
        _localStoragePathBuilder = localStoragePathBuilder ?? throw new ArgumentNullException(nameof(localStoragePathBuilder));
    }

    public Task CreateAsync(Asset asset, CancellationToken token = default) => _assetsCommands.Create(asset);

    public async Task<Asset?> LoadAsset(string assetId, CancellationToken cancellationToken = default)
    {
        // The provider is asked for a single id. The AssetId filter then yields null when the
        // provider returns null, an empty set, or only records with other ids.
        var assets = await _assetsProvider.GetAll(new[] { assetId }, cancellation: cancellationToken).ConfigureAwait(false);
        return assets?.FirstOrDefault(a => a.AssetId == assetId);
    }

    public async Task<List<Asset>?> LoadAssets(bool availableOnly, CancellationToken cancellationToken = default)
    {
        try
        {
            var assets = await _assetsProvider.GetByCurrentUserTeam(true, availableOnly, cancellationToken).ConfigureAwait(false);
            // A null result becomes an empty list, so this method returns null only from the catch
            // below.
            return assets?.ToList() ?? new List<Asset>();
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            // Cancellation is excluded by the filter and propagates to the caller; every other
            // failure is logged and reported as null.
            Log.Warning(ex, "Loading assets failed");
            return null;
        }
    }

    public Task<IEnumerable<string>> RetrieveLocalAssetsAsync(CancellationToken token = default)
        => _hyperManagerService.RetrieveLocalAssetsAsync();

    public Task DeleteRemoteAsync(string id) => _assetsCommands.Delete(id);

    public Task DeleteLocalAsync(string assetId, CancellationToken token = default)
    {
        var path = _localStoragePathBuilder.GetPath(assetId);
        // The existence check turns deleting an asset with no local folder into a no-op instead of
        // a DirectoryNotFoundException. The recursive flag removes the folder's contents as well.
        if (Directory.Exists(path))
        {
            Directory.Delete(path, true);
        }

        // This runs whether or not a folder existed, so the locator state is reset after every
        // local delete. The work is synchronous, hence the completed task.
        _hyperManagerService.InvalidateLocalCacheLocatorState();
        return Task.CompletedTask;
    }
}
