using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using LanvaLix.Assets;
using LanvaLix.Baseball;
using LanvaLix.Sport.Baseball;

namespace Pelberia.Baseball.Data.Service
{
    using Asset = LanvaLix.Assets.Asset;

    /// <summary>
    /// Common functionality used by different asset data services
    /// </summary>
    public abstract class AssetsDataServiceBase : IAssetsDataServiceBase
    {
        /// <summary>
        /// Base class that picks the latest content group and resolves local raw video paths on top
        /// of a data provider.
        /// </summary>
        private readonly IBaseballDataProvider _dataProvider;
        public User CurrentUser { get; protected set; }

        protected AssetsDataServiceBase(IBaseballDataProvider dataProvider) { _dataProvider = dataProvider; }

        /// <summary>
        /// Loads the content groups of a game
        /// </summary>
        /// <param name="gameId">Game identity</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>Most recent (highest timestamp) content group</returns>
        public async Task<ContentGroup> LoadContentGroupsByGame(string gameId, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrEmpty(gameId))
            {
                // An empty id also throws ArgumentNullException, not ArgumentException.
                throw new ArgumentNullException(nameof(gameId));
            }

            // Only the newest content group by Date is returned, and null when the game has none.
            // A null collection from the provider would throw here.
            var contentGroups = await _dataProvider.ContentGroups.GetByGame([gameId], cancellationToken);

            // find the highest timestamp
            return contentGroups.OrderByDescending(cg => cg.Date).FirstOrDefault();
        }

        /// <summary>
        /// Loads the content groups of a practice session
        /// </summary>
        /// <param name="sessionId">Session identity</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>Most recent (highest timestamp) content group</returns>
        public async Task<ContentGroup> LoadContentGroupsByPracticeSession(string sessionId, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            // Same rule as for games: the newest group by Date, or null when the session has none.
            var contentGroups = await _dataProvider.ContentGroups.GetBySession([sessionId], cancellationToken);

            // find the highest timestamp
            return contentGroups.OrderByDescending(cg => cg.Date).FirstOrDefault();
        }

        /// <summary>
        /// Sets local file paths on video components whose AssetId has an entry in
        /// localRawVideoFiles and whose file exists on disk. A null map leaves every asset
        /// unchanged.
        /// </summary>
        public void UpdateLocalRawVideoFileAssets(IEnumerable<VideoAsset> videoAssets, IReadOnlyDictionary<string, string> localRawVideoFiles)
        {
            foreach (var videoAsset in videoAssets)
            {
                foreach (var angle in videoAsset.AngleVideos)
                {
                    // Only the first component of each angle can set the angle-level path. If the
                    // first component's file is missing, the angle path is left unset even when
                    // later components resolve.
                    bool primaryClip = true;
                    // check whether the subclips of this angle video exist locally
                    foreach (var angleComp in angle.VideoComponents)
                    {
                        if (localRawVideoFiles != null && localRawVideoFiles.TryGetValue(angleComp.AssetId, out string localPath))
                        {
                            if (File.Exists(localPath))
                            {
                                if (primaryClip) angle.LocalRawVideoFilePath = localPath;
                                angleComp.LocalRawVideoFilePath = localPath;
                            }
                        }

                        // This is cleared after the first component whether or not it matched.
                        primaryClip = false;
                    }
                }
            }
        }

        /// <summary>
        /// Looks the local raw video files of the given assets up and sets them on the event assets.
        /// </summary>
        public async Task UpdateLocalRawVideoFileAssets(IEnumerable<VideoAsset> eventAssets, IEnumerable<string> assetIds, CancellationToken cancellationToken)
        {
            var localRawVideoFiles = await _dataProvider.Video.GetLocalRawVideoFiles(assetIds, cancellationToken);
            UpdateLocalRawVideoFileAssets(eventAssets, localRawVideoFiles);
        }

        /// <summary>
        /// The local raw video files of a game or session by asset id. A failed lookup gives null,
        /// unless the files are mandatory: then the error is passed on.
        /// </summary>
        public async Task<IReadOnlyDictionary<string, string>> TryGetLocalRawVideoFiles(string aggRootId, AggregateRootType rootType, bool mandatory = false, CancellationToken cancellation = default)
        {
            try
            {
                return await _dataProvider.Video.GetLocalRawVideoFiles(aggRootId, rootType, cancellation);
            }
            catch (Exception) when (!mandatory && !cancellation.IsCancellationRequested)
            {
                return null;
            }
        }

        /// <summary>
        /// Saves the content group
        /// </summary>
        /// <param name="contentGroup">Content group to save</param>
        /// <returns>Task</returns>
        public Task SaveContentGroup(ContentGroup contentGroup) => _dataProvider.ContentGroups.Update([contentGroup]);

        /// <summary>
        /// Customers and administrators fetch assets from the provider. Internal loggers get an
        /// empty list, and a user without a role throws. CurrentUser must be set before this call.
        /// </summary>
        public virtual async Task<IReadOnlyList<VideoAsset>> GetAssetsByGame(Game game, CancellationToken cancellation = default)
        {
            System.CommonContract.RequiresArgumentNotNull(game != null, nameof(game));

            var assetsTask = CurrentUser.Role switch
            {
                UserRole.ExternalCustomer or UserRole.Administrator or UserRole.NonQaAdministrator or UserRole.SuperUser or UserRole.SystemAdmin => _dataProvider.Video.GetVideoAssets(game, cancellation),
                UserRole.InternalLogger => Task.FromResult(Enumerable.Empty<VideoAsset>()),
                _ => throw new NotSupportedException<UserRole>(CurrentUser.Role)
            };

            var assets = await assetsTask;
            return assets.ToArray();
        }

        /// <summary>
        /// Assumes asset.Angle is a DocumentRef, because the cast throws otherwise. The angle enum
        /// is derived from the angle's name, and the path is left null for later local resolution.
        /// </summary>
        public static VideoAsset CreateVideoAsset(IReadOnlyGame game, Asset asset)
        {
            return new VideoAsset(
                   game: game,
                   assetId: asset.AssetId,
                   assetDuration: asset.Length,
                   angle: new Pelberia.Baseball.Model.Games.VideoAngle(
                       id: new EntityId(asset.Angle.Id, asset.Angle.Iid),
                       name: asset.Angle.Name,
                       angle: VideoAngles.GetEnum(asset.Angle.Name)),
                   localRawVideoFilePath: null)
            {
                Title = asset.Name
            };
        }
    }
}
