/*
 * Shared command surface for acting on assets. Each single-asset action is a ReactiveCommand, and
 * lists of assets go through the bulk Many methods. CanExecuteForAll tells whether a bulk action
 * may run on a whole selection.
 */
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services
{
    public interface IAssetViewModelSharedCommands
    {
        /// <summary>
        /// Each command takes the target AssetViewModel as its parameter and yields Unit, so the
        /// asset is supplied when the command executes.
        /// </summary>
        ReactiveCommand<AssetViewModel, Unit> RefreshAssetCommand { get; }
        ReactiveCommand<AssetViewModel, Unit> DownloadAssetCommand { get; }
        ReactiveCommand<AssetViewModel, Unit> ConvertAssetCommand { get; }
        ReactiveCommand<AssetViewModel, Unit> ConvertAndUploadAssetCommand { get; }
        ReactiveCommand<AssetViewModel, Unit> UploadAssetCommand { get; }
        ReactiveCommand<AssetViewModel, Unit> DeleteLocalAssetCommand { get; }
        ReactiveCommand<AssetViewModel, Unit> DeleteCloudAssetCommand { get; }
        ReactiveCommand<AssetViewModel, Unit> DeleteLocalAndCloudAssetCommand { get; }
        ReactiveCommand<AssetViewModel, Unit> CreateEditCommand { get; }
        ReactiveCommand<AssetViewModel, Unit> PickGameCommand { get; }
        ReactiveCommand<AssetViewModel, Unit> UnpickGameCommand { get; }
        /// <summary>
        /// This is the only command whose parameter is not a bare AssetViewModel.
        /// </summary>
        ReactiveCommand<AssetViewModelSetGameTypeParameter, Unit> SetGameTypeCommand { get; }

        /// <summary>
        /// Yields a stream of booleans for one AssetViewModelBulkCanExecute kind over the given
        /// list, so a bulk action can stay enabled only while the check holds for every selected
        /// asset.
        /// </summary>
        IObservable<bool> CanExecuteForAll(IReadOnlyList<AssetViewModel> assets,
            AssetViewModelBulkCanExecute kind);

        /// <summary>
        /// Each bulk method takes a read-only list and an optional cancellation token. Every
        /// AssetViewModelBulkCanExecute kind has a matching method here; the SetGameType one also
        /// takes a GameType.
        /// </summary>
        Task DownloadManyAsync(IReadOnlyList<AssetViewModel> assets, CancellationToken cancellationToken = default);
        Task ConvertManyAsync(IReadOnlyList<AssetViewModel> assets, CancellationToken cancellationToken = default);
        Task UploadManyAsync(IReadOnlyList<AssetViewModel> assets, CancellationToken cancellationToken = default);

        Task ConvertAndUploadManyAsync(IReadOnlyList<AssetViewModel> assets,
            CancellationToken cancellationToken = default);

        Task DeleteLocalAndCloudManyAsync(IReadOnlyList<AssetViewModel> assets,
            CancellationToken cancellationToken = default);

        Task UnpickGameManyAsync(IReadOnlyList<AssetViewModel> assets, CancellationToken cancellationToken = default);

        Task SetGameTypeManyAsync(IReadOnlyList<AssetViewModel> assets, GameType gameType,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Task-returning single-asset forms of upload and convert-and-upload, callable without
        /// going through the ReactiveCommands.
        /// </summary>
        Task UploadAsync(AssetViewModel asset, CancellationToken cancellationToken = default);
        Task ConvertAndUploadAsync(AssetViewModel asset, CancellationToken cancellationToken = default);

        /// <summary>
        /// Ties the asset to the given game and saves it.
        /// </summary>
        Task SetGameAsync(AssetViewModel asset, LanvaLix.Sport.Game game, CancellationToken cancellationToken = default);
    }
}
