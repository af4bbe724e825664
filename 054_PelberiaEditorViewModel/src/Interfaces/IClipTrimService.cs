/*
 * Applies trims to a clip row and reports success: a cut trim with an optional maximum end time,
 * or an in or out trim with an optional cut duration.
 */
using Pelberia.Editor.Model.Playback;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IClipTrimService
    {
        bool SetCutTrim(CustomerClipRowBaseViewModel clip, PlayRangeTrimming trimming, double? maximumEndTime);

        bool SetTrimInOrOut(CustomerClipRowBaseViewModel clip, TrimmingBase trimming, double? cutDuration);
    }
}
