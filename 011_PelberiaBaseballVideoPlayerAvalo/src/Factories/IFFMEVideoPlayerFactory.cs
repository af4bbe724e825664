/*
 * Creates single and multi-angle players from the same settings: logging and HLS caching switches,
 * plus optional cache and download folders.
 */
using Pelberia.VideoPlayer.Core;

namespace Pelberia.Baseball.VideoPlayer.Avalonia.Factories
{
    public interface IFFMEVideoPlayerFactory
    {
        IVideoPlayer CreateSinglePlayer(bool automaticLogging, bool hlsCaching, string cacheFolder = null, string downloadFolder = null);
        /// <summary>
        /// When no count is passed, controlsCount is 1.
        /// </summary>
        IFFMEMultiAngleVideoPlayer CreateMultiAnglePlayer(bool automaticLogging, bool hlsCaching, int controlsCount = 1, string cacheFolder = null, string downloadFolder = null);
    }
}
