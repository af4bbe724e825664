/*
 * Declares video settings: a read-only asset URI plus settable cache and encode folder paths.
 */
using Splat;
using ReactiveUI;

namespace Pelberia.Baseball.Video.Configuration
{
    public interface IVideoConfigurationProvider : IReactiveObject, IEnableLogger
    {
        string AssetUri { get;  }
        string VideoCacheFolder { get; set; }
        string EncodeFolder { get; set; }
    }
}
