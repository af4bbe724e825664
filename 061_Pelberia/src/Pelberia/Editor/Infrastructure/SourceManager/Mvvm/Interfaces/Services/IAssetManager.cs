/*
 * Holds the set of asset view models the editor shows and the operations that change it. Views
 * observe it through Connect as DynamicData change sets keyed by string. Single assets are
 * created, loaded, refreshed, updated through a callback on the underlying Asset, or deleted
 * locally, remotely or both.
 */
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using LanvaLix.Assets;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using Unit = System.Reactive.Unit;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services
{
    using Asset = LanvaLix.Assets.Asset;
    public interface IAssetManager
    {
        int AssetsCount { get; }
        IObservable<IChangeSet<AssetViewModel, string>> Connect();

        event Action? Reloading;
        event Action? Reloaded;

        /// <summary>
        /// The result is nullable, so callers must handle an id that yields no asset.
        /// </summary>
        Task<AssetViewModel?> LoadAsync(string assetId, CancellationToken token = default);

        /// <summary>
        /// Takes a plain Asset and returns its view model; postCreate is an optional callback that
        /// receives that view model.
        /// </summary>
        Task<AssetViewModel> CreateAsync(Asset asset, Action<AssetViewModel>? postCreate = default,
            CancellationToken token = default);

        Task DeleteRemoteAsync(AssetViewModel assetModel, CancellationToken token = default);
        Task DeleteLocalAsync(AssetViewModel assetModel, CancellationToken token = default);
        Task DeleteLocalAndRemoteAsync(AssetViewModel assetModel, CancellationToken token = default);

        Task RefreshAsync(AssetViewModel assetModel, CancellationToken token = default);
        Task RefreshAsync(IEnumerable<AssetViewModel> assetModels, CancellationToken token = default);
        Task UpdateAsync(AssetViewModel assetModel, Action<Asset> update, CancellationToken token = default);

        Task ReloadAsync(bool availableOnly, CancellationToken token = default);
        AssetViewModel? GetAsset(string assetId);
        Task FetchEventHistory(AssetViewModel assetViewModel);
        Task CommitEventHistory(AssetViewModel assetModel, IEnumerable<string> events);

        IObservable<AssetViewModel> AssetCreated { get; }
    }
}
