/*
 * Opens the video editor asynchronously for a given VideoEditorContext.
 */
using TelvaRia.Core.StateProviders;

namespace TelvaRia.Core.Services.Video;

public interface IVideoEditorLauncher
{
    Task LaunchEditor(VideoEditorContext context);
}
