/*
 * Asynchronous copying of clip- and edit-related data: saves overlays and cloned local capture
 * events for clips, and duplicates segments and bookmarks from a source edit to a destination
 * edit.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Data;
using Pelberia.Editor.Model.TextOverlay;

namespace Pelberia.Editor.Infrastructure.Interfaces;

public interface IEditRelatedDataHelper
{
    Task<List<TextOverlayWithClipId>> SaveClipsOverlay(IEnumerable<CustomerClipState> clips);
    Task SaveClonedLocalCaptureEvents(IEnumerable<CustomerClipState> clips);
    Task DuplicateSegments(CustomerEditState sourceEdit, CustomerEditState destinationEdit);
    Task DuplicateBookmarks(CustomerEditState sourceEdit, CustomerEditState destinationEdit);
}
