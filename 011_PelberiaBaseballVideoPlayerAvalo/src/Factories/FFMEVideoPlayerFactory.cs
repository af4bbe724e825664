using System.Collections.Generic;
using Pelberia.VideoPlayer.Core;
using Pelberia.VideoPlayer.FFME.Avalonia;

namespace Pelberia.Baseball.VideoPlayer.Avalonia.Factories
{
    /// <summary>
    /// Creates the FFME players of the Avalonia layer: a single player, and a multi-angle player
    /// whose controls (one per angle) the facades place in their views.
    /// </summary>
    public sealed class FFMEVideoPlayerFactory : IFFMEVideoPlayerFactory
    {
        public IVideoPlayer CreateSinglePlayer(bool automaticLogging, bool hlsCaching, string cacheFolder = null, string downloadFolder = null) =>
            new FFMEVideoPlayerAvalonia(automaticLogging, hlsCaching, cacheFolder, downloadFolder);

        public IFFMEMultiAngleVideoPlayer CreateMultiAnglePlayer(bool automaticLogging, bool hlsCaching, int controlsCount = 1, string cacheFolder = null, string downloadFolder = null) =>
            new MultiAnglePlayer(automaticLogging, hlsCaching, controlsCount, cacheFolder, downloadFolder);

        private sealed class MultiAnglePlayer : FFMEMultianglePlayerAvalonia, IFFMEMultiAngleVideoPlayer
        {
            public MultiAnglePlayer(bool automaticLogging, bool hlsCaching, int controlsCount, string cacheFolder, string downloadFolder)
                : base(automaticLogging, hlsCaching, controlsCount, cacheFolder, downloadFolder)
            {
            }

            public IReadOnlyList<object> GetPlayerControls() => Controls;
        }
    }
}
