using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.ViewModel.Services;

/// <summary>
/// The rows' trims: the trim rules of the clip rows (ClipTrimExtensions).
/// </summary>
public class ClipTrimService : IClipTrimService
{
    public bool SetCutTrim(CustomerClipRowBaseViewModel clip, PlayRangeTrimming trimming, double? maximumEndTime) =>
        clip.SetCutTrim(trimming, maximumEndTime);

    public bool SetTrimInOrOut(CustomerClipRowBaseViewModel clip, TrimmingBase trimming, double? cutDuration) =>
        clip.SetTrimInOrOut(trimming, cutDuration);
}
