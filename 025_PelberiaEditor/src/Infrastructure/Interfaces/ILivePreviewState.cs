/*
 * Read-only view of whether live preview is available and whether it is active.
 */
namespace Pelberia.Editor.Infrastructure.Interfaces;

public interface ILivePreviewState
{
    bool IsLivePreviewActive { get; }
    bool IsLivePreviewAvailable { get; }
}
