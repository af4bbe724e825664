/*
 * Decides in which presentation views the live-capture toolbar appears: clips in editing, on-air
 * playback and clip preview; reports in the first two; any other or null edit type never.
 * Jump-to-live applies only in on-air playback.
 */
using Pelberia.Editor.Model.Events;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Media;

public static class LiveCaptureToolbarRules
{
    public static bool IsSupported(EditType? editType, PresentationViewType viewType) =>
        editType switch
        {
            EditType.Clip => viewType is PresentationViewType.Editing or PresentationViewType.OnAirPlayBack or PresentationViewType.ClipPreview,
            EditType.Report => viewType is PresentationViewType.Editing or PresentationViewType.OnAirPlayBack,
            _ => false,
        };

    public static bool IsJumpToLiveSupported(PresentationViewType viewType) =>
        viewType == PresentationViewType.OnAirPlayBack;
}
