/*
 * Builds a game's video list by merging server-side assets with local video imports, and finds the
 * local raw video files behind them. Remote assets and imports are fetched in parallel. A private
 * helper turns the imports into a map from asset id to file path. That map decides which
 * unuploaded assets are kept, which imports stand in for missing assets, and which local path each
 * clip gets. Encoder and upload file searches go only to the web client, through QueryOnlineOnly.
 */
using JetBrains.Annotations;
using Pelberia.Api.Commands.Operations;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Client;
using LanvaLix.Assets;
using LanvaLix.Local;
using LanvaLix.Operations;
using static System.CommonContract;

namespace Pelberia.Baseball.Data.Provider;

using Asset = LanvaLix.Assets.Asset;
using VideoAngle = Pelberia.Baseball.Model.Games.VideoAngle;

public class VideoDataProvider : OfflineSupportDataProviderBase, IVideoDataProvider
{
    private readonly ISynergyClient _webClient;
    private readonly IAssetDataProvider _assets;
    private readonly IVideoImportsDataProvider _videoImports;

    protected internal VideoDataProvider(
        [NotNull] ISynergyClient webClient,
        IOfflineSupportDataProviderContext context,
        [NotNull] IAssetDataProvider assets,
        [NotNull] IVideoImportsDataProvider videoImports)
        : base(context)
    {
        _webClient = webClient;
        _assets = assets;
        _videoImports = videoImports;
    }

    /// <summary>
    /// Maps asset id to local play file path. Example: online, an import with UploadCompleted is
    /// skipped; offline, the same import is kept. Imports with no play path are skipped. A second
    /// import with the same AssetId makes Dictionary.Add throw an ArgumentException.
    /// </summary>
    private IReadOnlyDictionary<string, string> GetLocalRawVideoFiles(
        IEnumerable<VideoImport> imports)
    {
        var importRawVideos = new Dictionary<string, string>();

        foreach (var import in imports)
        {
            if (IsOnline && import.UploadCompleted)
            {
                continue;
            }

            var rawVideoFile = import.GetPlayFilePath();

            if (string.IsNullOrEmpty(rawVideoFile))
            {
                continue;
            }

            importRawVideos.Add(import.AssetId, rawVideoFile);
        }

        return importRawVideos;
    }

    public async Task<IReadOnlyDictionary<string, string>> GetLocalRawVideoFiles(
        string aggRootId, AggregateRootType rootType, CancellationToken cancellation = default)
    {
        RequiresArgumentNotNull(aggRootId, nameof(aggRootId));

        var imports = await _videoImports.GetByAggRoot(aggRootId, rootType, cancellation);

        return GetLocalRawVideoFiles(imports);
    }

    public async Task<IReadOnlyDictionary<string, string>> GetLocalRawVideoFiles(
        IEnumerable<string> assetIds, CancellationToken cancellation = default)
    {
        var imports = await _videoImports.Get(assetIds, cancellation);

        return GetLocalRawVideoFiles(imports);
    }

    public async Task<IEnumerable<VideoAsset>> GetVideoAssets(
        IReadOnlyGame game, CancellationToken cancellation = default)
    {
        // Get online variants
        var remoteAssetsTask =
            _assets.GetByAggRoot(new[] { (game.Id.Id, AggregateRootType.Game) }, cancellation);

        var importsTask =
            _videoImports.GetByAggRoot(game.Id, AggregateRootType.Game, cancellation);

        // Both calls were started above without awaiting, so they run concurrently; the later
        // .Result reads do not block.
        await Task.WhenAll(remoteAssetsTask, importsTask);

        var remoteAssets = remoteAssetsTask.Result;
        var imports = importsTask.Result;

        var localPlayPaths =
            GetLocalRawVideoFiles(imports);

        var remoteAssetsDict =
            remoteAssets
                .Where(
                    a =>
                        !(a.Source != RecordingSource.None
                          && !a.Uploaded
                          && !a.Upload
                          && !(a.UploadProgress > 0))
                        || localPlayPaths.TryGetValue(a.AssetId, out var _))
                .ToDictionary(a => a.AssetId);

        var videoAssets =
            remoteAssetsDict.Values
                .Concat<object>(
                    imports
                        .Where(
                            import => localPlayPaths.ContainsKey(import.AssetId)
                                      && !remoteAssetsDict.ContainsKey(import.AssetId)))
                .OrderBy(v => v is Asset a ? a.Angle.Name : ((VideoImport)v).Angle.Name)
                .ThenBy(v => v is Asset a ? a.Order : ((VideoImport)v).OrderInAngle)
                .ThenBy(v => v is Asset a ? a.Name : ((VideoImport)v).GetName())
                .Select(
                    v =>
                    {
                        return v is Asset a
                            ? Baseball.Data.Service.AssetsDataServiceBase
                                .CreateVideoAsset
                            (game, a)
                            : CreateVideoAsset(
                                game,
                                (VideoImport)v);
                    })
                .ToList();

        // Always take local play path from the import, as we need to preserver
        // the share drive location for future import segments
        foreach (var clip in videoAssets.SelectMany(a => a.AngleVideos))
        {
            // Clips are matched by StartAssetId; a clip with no import path keeps whatever path
            // its asset already set.
            if (localPlayPaths.TryGetValue(clip.StartAssetId, out var playPath))
            {
                clip.LocalRawVideoFilePath = playPath;
            }
        }

        return videoAssets;
    }

    private static VideoAsset CreateVideoAsset(IReadOnlyGame game, VideoImport f)
    {
        // The angle enum comes from the angle name via VideoAngles.GetEnum; the import's play file
        // path and file name become the asset's path and title.
        return new VideoAsset(
            game, f.AssetId, f.VideoDuration,
            new VideoAngle(
                f.Angle.Id, f.Angle.Iid, f.Angle.Name, VideoAngles.GetEnum(f.Angle.Name)),
            f.GetPlayFilePath())
        {
            Title = f.FileName
        };
    }

    public virtual Task<IEnumerable<EncoderFile>> SearchEncoderFiles(
        uint gameIid, CancellationToken cancellation = default)
    {
        // A game iid of 0 returns an empty result without any web call.
        if (gameIid == 0)
        {
            return Task.FromResult(Enumerable.Empty<EncoderFile>());
        }

        return
            QueryOnlineOnly(
                () =>
                {
                    return
                        _webClient.Operations.EncoderFiles.Search(default, gameIid);
                },
                () => Enumerable.Empty<EncoderFile>(),
                cancellation,
                nameof(SearchEncoderFiles));
    }

    public async Task<IEnumerable<UploadFile>> SearchUploadFiles(
        uint gameIid, CancellationToken cancellation = default)
    {
        if (gameIid == 0)
        {
            return Enumerable.Empty<UploadFile>();
        }

        // Same pattern as SearchEncoderFiles, but awaited, with an empty array as the second
        // delegate; the three default arguments go unchanged to Search.
        return await QueryOnlineOnly<UploadFile[]>(
            () =>
                _webClient.Operations.UploadFileCommands.Search(
                    gameIid, default, default, default),
            Array.Empty<UploadFile>,
            cancellation,
            nameof(SearchUploadFiles));
    }
}
