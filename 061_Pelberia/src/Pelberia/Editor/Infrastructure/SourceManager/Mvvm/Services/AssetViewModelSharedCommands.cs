/*
 * Builds the asset commands that asset views bind to, each a ReactiveCommand taking one asset. It
 * also offers bulk methods that run the same single-asset work over a list, one asset at a time,
 * and an observable telling whether a bulk kind applies to every asset of a list. Downloads,
 * uploads and conversions go to the sync provider and the live capture service. Metadata changes
 * (game, game type, upload flag) go through the asset manager's UpdateAsync with a mutation of the
 * asset model. Creating an edit raises an event instead of calling a service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using Pelberia.Asset.DownloadClient;
using Pelberia.Client.Media;
using Pelberia.Client.Media.Core.Contracts;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services;

/// <summary>
/// The asset commands every asset view shares; the bulk forms run the single-asset work for each
/// asset of the list in order.
/// </summary>
public class AssetViewModelSharedCommands : IAssetViewModelSharedCommands
{
    private readonly IAssetManager _assetManager;
    private readonly IAssetSyncProvider _assetSyncProvider;
    private readonly ILiveCaptureService _liveCaptureService;
    private readonly IOriginalVideoLinkProvider _originalVideoLinkProvider;
    private readonly IEventManager _eventManager;
    private readonly IUserContext _userContext;
    private readonly IDependencyInjectionContainer _container;

    public AssetViewModelSharedCommands(
        IAssetManager assetManager,
        IAssetSyncProvider assetSyncProvider,
        ILiveCaptureService liveCaptureService,
        IOriginalVideoLinkProvider originalVideoLinkProvider,
        IEventManager eventManager,
        IUserContext userContext,
        IDependencyInjectionContainer container)
    {
        // Each dependency is required; a null one fails construction immediately.
        _assetManager = assetManager ?? throw new ArgumentNullException(nameof(assetManager));
        _assetSyncProvider = assetSyncProvider ?? throw new ArgumentNullException(nameof(assetSyncProvider));
        _liveCaptureService = liveCaptureService ?? throw new ArgumentNullException(nameof(liveCaptureService));
        _originalVideoLinkProvider = originalVideoLinkProvider ?? throw new ArgumentNullException(nameof(originalVideoLinkProvider));
        _eventManager = eventManager ?? throw new ArgumentNullException(nameof(eventManager));
        _userContext = userContext ?? throw new ArgumentNullException(nameof(userContext));
        _container = container ?? throw new ArgumentNullException(nameof(container));

        // The commands pass no cancellation token, so the work they start runs with the default
        // token.
        RefreshAssetCommand = ReactiveCommand.CreateFromTask<AssetViewModel>(a => _assetManager.RefreshAsync(a));
        DownloadAssetCommand = ReactiveCommand.CreateFromTask<AssetViewModel>(a => DownloadAsync(a));
        ConvertAssetCommand = ReactiveCommand.CreateFromTask<AssetViewModel>(a => ConvertAsync(a));
        ConvertAndUploadAssetCommand = ReactiveCommand.CreateFromTask<AssetViewModel>(a => ConvertAndUploadAsync(a));
        UploadAssetCommand = ReactiveCommand.CreateFromTask<AssetViewModel>(a => UploadAsync(a));
        DeleteLocalAssetCommand = ReactiveCommand.CreateFromTask<AssetViewModel>(a => _assetManager.DeleteLocalAsync(a));
        DeleteCloudAssetCommand = ReactiveCommand.CreateFromTask<AssetViewModel>(a => _assetManager.DeleteRemoteAsync(a));
        DeleteLocalAndCloudAssetCommand = ReactiveCommand.CreateFromTask<AssetViewModel>(a => _assetManager.DeleteLocalAndRemoteAsync(a));
        CreateEditCommand = ReactiveCommand.Create<AssetViewModel>(CreateEdit);
        PickGameCommand = ReactiveCommand.CreateFromTask<AssetViewModel>(PickGameAsync);
        UnpickGameCommand = ReactiveCommand.CreateFromTask<AssetViewModel>(a => UnpickGameAsync(a));
        // Takes a parameter pairing the asset with the game type to apply.
        SetGameTypeCommand = ReactiveCommand.CreateFromTask<AssetViewModelSetGameTypeParameter>(p => SetGameTypeAsync(p.Asset, p.GameType));
    }

    public ReactiveCommand<AssetViewModel, Unit> RefreshAssetCommand { get; }
    public ReactiveCommand<AssetViewModel, Unit> DownloadAssetCommand { get; }
    public ReactiveCommand<AssetViewModel, Unit> ConvertAssetCommand { get; }
    public ReactiveCommand<AssetViewModel, Unit> ConvertAndUploadAssetCommand { get; }
    public ReactiveCommand<AssetViewModel, Unit> UploadAssetCommand { get; }
    public ReactiveCommand<AssetViewModel, Unit> DeleteLocalAssetCommand { get; }
    public ReactiveCommand<AssetViewModel, Unit> DeleteCloudAssetCommand { get; }
    public ReactiveCommand<AssetViewModel, Unit> DeleteLocalAndCloudAssetCommand { get; }
    public ReactiveCommand<AssetViewModel, Unit> CreateEditCommand { get; }
    public ReactiveCommand<AssetViewModel, Unit> PickGameCommand { get; }
    public ReactiveCommand<AssetViewModel, Unit> UnpickGameCommand { get; }
    public ReactiveCommand<AssetViewModelSetGameTypeParameter, Unit> SetGameTypeCommand { get; }

    /// <summary>
    /// Yields true only when every asset passes the check for the given kind. Each asset's
    /// observable starts from WhenAnyValue's initial value, so CombineLatest emits at once. It
    /// emits again after any asset's AssetMap or State changes, and DistinctUntilChanged drops
    /// repeats. For example, with assets A (can) and B (cannot) it emits false. If B's state change
    /// makes it pass, it emits true.
    /// </summary>
    public IObservable<bool> CanExecuteForAll(IReadOnlyList<AssetViewModel> assets, AssetViewModelBulkCanExecute kind)
    {
        // An empty selection never enables a bulk command.
        if (assets.Count == 0)
        {
            return Observable.Return(false);
        }

        // CanConvert asks the link provider, which raises no change of its own, so a link
        // appearing is seen only at the next AssetMap or State change. Kinds not listed always
        // pass.
        Func<AssetViewModel, bool> canExecute = kind switch
        {
            AssetViewModelBulkCanExecute.Download => CanDownload,
            AssetViewModelBulkCanExecute.Convert => CanConvert,
            AssetViewModelBulkCanExecute.Upload => CanUpload,
            AssetViewModelBulkCanExecute.ConvertAndUpload => a => CanConvert(a) && !a.IsPresentOnRemote,
            AssetViewModelBulkCanExecute.UnpickGame => a => a.Model.Game != null,
            _ => _ => true,
        };

        // Re-evaluated whenever an asset's media map or processing state changes.
        return assets
            .Select(a => a.WhenAnyValue(x => x.AssetMap, x => x.State).Select(_ => canExecute(a)))
            .CombineLatest(all => all.All(can => can))
            .DistinctUntilChanged();
    }

    /// <summary>
    /// DownloadAsync and ConvertAsync take no token, so for these two the token is checked only
    /// between assets.
    /// </summary>
    public Task DownloadManyAsync(IReadOnlyList<AssetViewModel> assets, CancellationToken cancellationToken = default)
        => ForEachAsync(assets, a => DownloadAsync(a), cancellationToken);

    public Task ConvertManyAsync(IReadOnlyList<AssetViewModel> assets, CancellationToken cancellationToken = default)
        => ForEachAsync(assets, a => ConvertAsync(a), cancellationToken);

    public Task UploadManyAsync(IReadOnlyList<AssetViewModel> assets, CancellationToken cancellationToken = default)
        => ForEachAsync(assets, a => UploadAsync(a, cancellationToken), cancellationToken);

    public Task ConvertAndUploadManyAsync(IReadOnlyList<AssetViewModel> assets, CancellationToken cancellationToken = default)
        => ForEachAsync(assets, a => ConvertAndUploadAsync(a, cancellationToken), cancellationToken);

    public Task DeleteLocalAndCloudManyAsync(IReadOnlyList<AssetViewModel> assets, CancellationToken cancellationToken = default)
        => ForEachAsync(assets, a => _assetManager.DeleteLocalAndRemoteAsync(a, cancellationToken), cancellationToken);

    public Task UnpickGameManyAsync(IReadOnlyList<AssetViewModel> assets, CancellationToken cancellationToken = default)
        => ForEachAsync(assets, a => UnpickGameAsync(a, cancellationToken), cancellationToken);

    public Task SetGameTypeManyAsync(IReadOnlyList<AssetViewModel> assets, GameType gameType, CancellationToken cancellationToken = default)
        => ForEachAsync(assets, a => SetGameTypeAsync(a, gameType, cancellationToken), cancellationToken);

    /// <summary>
    /// Only the asset reaches the sync provider.
    /// </summary>
    public Task UploadAsync(AssetViewModel asset, CancellationToken cancellationToken = default)
        => _assetSyncProvider.UploadAssetAsync(asset);

    /// <summary>
    /// Marks the asset for upload, so the conversion schedules the upload once it has made the
    /// media; without an original video to convert it uploads what is there.
    /// </summary>
    public async Task ConvertAndUploadAsync(AssetViewModel asset, CancellationToken cancellationToken = default)
    {
        // With no original video link there is nothing to convert, so the asset is uploaded as it
        // stands.
        if (!CanConvert(asset))
        {
            await UploadAsync(asset, cancellationToken);
            return;
        }

        // Awaited before the conversion starts, so the Upload flag is already stored when
        // ConvertAsync runs.
        await _assetManager.UpdateAsync(asset, a => a.Upload = true, cancellationToken);
        await ConvertAsync(asset);
    }

    /// <summary>
    /// A null map or local permanent entry counts as not fully present. For example, a remote asset
    /// with no AssetMap can be downloaded, but one whose local permanent copy is a full instance
    /// cannot.
    /// </summary>
    private static bool CanDownload(AssetViewModel asset)
        => asset.IsPresentOnRemote && asset.AssetMap?.LocalPermanent?.IsFullInstance != true;

    private bool CanConvert(AssetViewModel asset)
        => _originalVideoLinkProvider.LinkVideoExists(asset.AssetId);

    /// <summary>
    /// A null map or local permanent entry counts as having no local instance, so such an asset
    /// cannot be uploaded.
    /// </summary>
    private static bool CanUpload(AssetViewModel asset)
        => asset.AssetMap?.LocalPermanent?.HasInstance == true && !asset.IsPresentOnRemote;

    /// <summary>
    /// Always downloads to permanent storage at the highest quality.
    /// </summary>
    private Task DownloadAsync(AssetViewModel asset)
        => _assetSyncProvider.DownloadAssetAsync(asset, DownloadTarget.Permanent, VideoQuality.Highest);

    private Task ConvertAsync(AssetViewModel asset)
    {
        var link = _originalVideoLinkProvider.ReadLink(asset.AssetId);
        // With no link, the conversion is skipped silently and a completed task is returned.
        if (link == null)
        {
            return Task.CompletedTask;
        }

        // The link supplies the original video path and the video-only and transmux flags.
        return _liveCaptureService.ContinueLateImportOrStartConvert(asset, asset.Model, link.OriginalVideoPath,
            link.VideoOnly, link.IsTransmux);
    }

    private void CreateEdit(AssetViewModel asset)
    {
        // Builds an edit over this single asset, titled with the asset's name. SportId is null
        // when there is no current user or default sport.
        var editReference = new TeamSourceEditReference
        {
            SportId = _userContext.Current?.DefaultSport?.Id,
            Title = asset.Name,
            RecordingSource = asset.Source,
            AssetIds = new[] { asset.AssetId },
            PlaylistType = new TeamSourceEditPlaylistType(asset.Source),
        };
        // The edit opens through an event with autoplay off.
        _eventManager.Raise<OpenEditEvent, OpenEditEventArgs>(new OpenEditEventArgs(editReference,
            new TeamSourceEditFilterReference(asset.Name) { AutoPlay = false }));
    }

    private async Task PickGameAsync(AssetViewModel asset)
    {
        // The game picker is resolved from the container on each call. When it returns no game,
        // the asset is left unchanged.
        var game = await ((IGamePickerProvider)_container.GetService(typeof(IGamePickerProvider))).PickGame();
        if (game is null)
        {
            return;
        }

        await _assetManager.UpdateAsync(asset, a => a.SetGame(game));
    }

    public Task SetGameAsync(AssetViewModel asset, LanvaLix.Sport.Game game, CancellationToken cancellationToken = default)
        => _assetManager.UpdateAsync(asset, a => a.SetGame(game), cancellationToken);

    private Task UnpickGameAsync(AssetViewModel asset, CancellationToken cancellationToken = default)
        => _assetManager.UpdateAsync(asset, a => a.Game = null, cancellationToken);

#pragma warning disable CS0618 // the game type is kept in these flags, as the capture sets it
    /// <summary>
    /// Sets exactly one of the three flags for Practice, Exhibition or Official, and clears all
    /// three for any other value. For example, Exhibition gives IsPractice false, IsExhibition true
    /// and IsGame false.
    /// </summary>
    private Task SetGameTypeAsync(AssetViewModel asset, GameType gameType, CancellationToken cancellationToken = default)
        => _assetManager.UpdateAsync(asset, a =>
        {
            a.IsPractice = gameType == GameType.Practice;
            a.IsExhibition = gameType == GameType.Exhibition;
            a.IsGame = gameType == GameType.Official;
        }, cancellationToken);
#pragma warning restore CS0618

    /// <summary>
    /// Runs the work for one asset at a time, in list order. The token is checked before each
    /// asset, and cancellation throws OperationCanceledException. A failing asset stops the loop,
    /// and assets already processed keep their changes.
    /// </summary>
    private static async Task ForEachAsync(IReadOnlyList<AssetViewModel> assets, Func<AssetViewModel, Task> work,
        CancellationToken cancellationToken)
    {
        foreach (var asset in assets)
        {
            cancellationToken.ThrowIfCancellationRequested();
            await work(asset);
        }
    }
}
