/*
 * Resolves the clip state under a drag from a row or incident view model, and scans clip lists
 * forward for group entries.
 */
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Data;

namespace Pelberia.Editor.ViewModel.Panels;

public static class DropDataExtensions
{
    public static CustomerClipState? GetDraggedOverClip(this DropData dropData) =>
        (dropData.DraggedOverItem as CustomerClipRowBaseViewModel)?.GetModel() ??
        (dropData.DraggedOverItem as CustomerClipIncidentViewModel)?.Clip.GetModel();

    public static int? FindNextGroupIndex(this IList<CustomerClipState> clips, int startIndex)
    {
        for (int i = startIndex; i < clips.Count; i++)
        {
            // Entries with null data or clip are skipped; a start index at or past Count returns
            // null.
            if (clips[i].Data?.CustomerClip?.IsGroup == true)
                return i;
        }

        return null;
    }
}
