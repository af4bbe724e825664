/*
 * Groups the video clips of one event, one VideoClip per camera angle, under a game and an
 * optional at-bat video event as parent. The public constructors start the list with a single
 * clip. The internal constructors start it empty, and clips are added through AddAngle or AddClip.
 * The indexer finds a clip by angle name, and the roll-time setters push one value onto every
 * clip. Clone rebuilds the asset from cloned clips, and the removal methods prune clips by whether
 * their angle is as-logged and whether they carry a real start asset id.
 */
using Pelberia.Baseball.Model.Games.Video;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class VideoAsset : IVideoAsset
    {
        #region private

        internal VideoAsset(IReadOnlyAtBatVideoEvent parent, VideoAssetType assetType)
        {
            // Game is reached by walking up from the event through its at-bat, inning half and
            // inning, so a null parent leaves Game null.
            Game = parent?.AtBat.InningHalf.Inning.Game;
            Parent = parent;
            AssetType = assetType;
        }

        internal VideoAsset(IReadOnlyGame game, IReadOnlyAtBatVideoEvent parent, VideoAssetType assetType)
        {
            Game = game;
            Parent = parent;
            AssetType = assetType;
        }

        public VideoClip this[string angleName]
        {
            get
            {
                // A null or empty name returns null without searching; otherwise the first clip
                // whose angle name matches exactly is returned, or null if none does.
                if (String.IsNullOrEmpty(angleName)) return null;
                return _angleVideos.FirstOrDefault(v => v.Angle.Name == angleName);
            }
        }

        internal VideoClip AddAngle(VideoAngle angle, DateTime? startTimeUtc, DateTime? endTimeUtc, string localRawVideoFilePath = null, bool isTempAngle = false)
        {
            // The new clip is linked back to this asset and appended, so later lookups by angle
            // name can find it.
            VideoClip ret = new VideoClip(this, angle, startTimeUtc, endTimeUtc, localRawVideoFilePath, isTempAngle);
            _angleVideos.Add(ret);
            return ret;
        }

        #endregion

        readonly List<VideoClip> _angleVideos = new List<VideoClip>();

        #region constructors

        public VideoAsset(IReadOnlyGame game, string assetId, TimeSpan assetDuration, VideoAngle angle, String localRawVideoFilePath = null)
        {
            System.ModelContract.RequiresArgumentNotNull(game != null, "game");
            System.ModelContract.RequiresArgumentNotNull(assetId, "assetId");
            System.ModelContract.RequiresArgumentNotNull(angle != null, "angle");
            Game = game;
            _angleVideos.Add(new VideoClip(this, angle, assetId, assetDuration, localRawVideoFilePath));
        }

        public VideoAsset(IReadOnlyGame game, VideoAngle angle, String localRawVideoFilePath = null)
        {
            System.ModelContract.RequiresArgumentNotNull(game != null, "game");
            System.ModelContract.RequiresArgumentNotNull(angle != null, "angle");

            Game = game;
            _angleVideos.Add(new VideoClip(this, angle, null, null, localRawVideoFilePath));
        }

        #endregion

        /// <summary>
        /// Sentinel compared against a clip's StartAssetId to mean the clip has no video.
        /// </summary>
        public static readonly String NoVideoAssetId;

        static VideoAsset()
        {
            NoVideoAssetId = Guid.Empty.ToString();
        }

        public VideoAssetType AssetType { get; }

        public IReadOnlyGame Game { get; }

        public IReadOnlyAtBatVideoEvent Parent { get; internal set; }

        public IReadOnlyList<VideoClip> AngleVideos => _angleVideos;

        public string Title { get; set; }

        public void SetPreRollTime(TimeSpan time)
        {
            // Only the pre-roll changes here; SetPrePostRollTime sets pre-roll and post-roll
            // together.
            AngleVideos.DoNow(v => v.PreRollTime = time);
        }

        public void SetPrePostRollTime(TimeSpan time)
        {
            AngleVideos.DoNow(v => v.PreRollTime = v.PostRollTime = time);
        }

        public void AddClip(VideoClip clip)
        {
            _angleVideos.Add(clip);
        }

        public VideoAsset Clone()
        {
            VideoAsset clone;
            // Training-workout sessions pass the game in explicitly; otherwise the game is derived
            // again from Parent, so a clone with a null parent gets a null Game.
            if (Game.IsPracticeSessionOfType(Practice.PracticeSessionType.TrainingWorkout))
                clone = new VideoAsset(Game, Parent, AssetType);
            else
                clone = new VideoAsset(Parent, AssetType);
            // Each clip is cloned rather than shared, so changing roll times on the clone leaves
            // the original's clips untouched.
            AngleVideos.DoNow(c => clone.AddClip(c.Clone()));
            return clone;
        }

        public override string ToString()
        {
            return Parent?.ToString() + ": " + string.Join(",", _angleVideos);
        }

        /// <summary>
        /// Removes an "As-Logged" video clip that has no video
        /// </summary>
        /// <returns>True if the clip was removed, false if it wasn't found</returns>
        public Boolean RemoveAsLoggedClipIfNoVideo()
        {
            VideoClip clip = _angleVideos.FirstOrDefault(av =>
            {
                // Starts as the sentinel so that a clip whose StartAssetId throws is treated as
                // having no video.
                string startAssetId = NoVideoAssetId;
                try
                {
                    startAssetId = av.StartAssetId;
                }
                catch (InvalidVideoClipException)
                {
                    //can't get StartAssetId, but since there's no start time we can assume we can remove it
                }

                // Only the first matching clip is removed, even if several as-logged clips lack
                // video.
                return av.Angle.IsAsLogged && startAssetId == NoVideoAssetId;
            });

            if (clip != null)
            {
                _angleVideos.Remove(clip);
                return true;
            }

            return false;
        }

        public void RemoveNonAsLoggedClips()
        {
            // ToArray materializes the matches first, so the list is not changed while Where is
            // still enumerating it.
            var markedForDelete = _angleVideos.Where(v => !v.Angle.IsAsLogged).ToArray();
            _angleVideos.Remove(markedForDelete);
        }
    }
}
