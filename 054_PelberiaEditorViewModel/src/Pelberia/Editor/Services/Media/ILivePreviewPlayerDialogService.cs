using Pelberia.Editor.Infrastructure;
using Pelberia.Client.Media.Abstractions;
using Pelberia.Client.Skia.Controls.Workers.Events;
using Pelberia.Client.Skia.Controls.Workers.Vid;
using Splat;

namespace Pelberia.Editor.Services.Media
{
    public interface ILivePreviewPlayerDialogService
    {
        bool IsActive { get; }
        /// <summary>
        /// IsActive reports the state that this call flips. The asset id may be left null.
        /// </summary>
        System.Threading.Tasks.Task ToggleLivePreviewWindow(string? assetId = null);
    }   
}
