/*
 * Reports whether overlay data is flagged as a subtitle by reading a boolean stored under the key
 * "IsSubtitle".
 */
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

namespace Pelberia.Editor.ViewModel.Services;

public static class TextOverlaySubtitleExtensions
{
    private static readonly string SubtitleKey = nameof(IsSubtitle);

    public static bool IsSubtitle(this TextOverlayData x)
        => x.AdditionalData != null
           && x.AdditionalData.TryGetValue(SubtitleKey, out var isSubtitle)
           && (bool)isSubtitle;
}
