/*
 * Declares operations to read and save a clip's subtitle, tell whether overlay data is a subtitle,
 * and migrate a clip's subtitle into a simple text overlay.
 */
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

namespace Pelberia.Editor.ViewModel.Services;

public interface ITextOverlaySubtitleService
{
    string GetSubtitleForClip(CustomerClipRowBaseViewModel clip);
    void SaveSubtitleForClip(CustomerClipRowBaseViewModel clip, string clipId);

    bool IsSubtitle(TextOverlayData x);
    void MigrateSubtitleToSimpleTextOverlay(CustomerClipRowBaseViewModel clip);
}
