/*
 * Toggles a live preview window, optionally for one asset id, and reports IsActive.
 */
using Pelberia.Editor.Infrastructure;
using Splat;

namespace Pelberia.Editor.Services.Media
{
    public interface ILivePreviewPlayerDialogService
    {
        bool IsActive { get; }
        System.Threading.Tasks.Task ToggleLivePreviewWindow(string? assetId = null);
    }   
}
