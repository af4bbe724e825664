/*
 * Carries data about an edit: its type, id, title, asset id, clips, optional panel placement, and
 * whether it comes from a live capture or a video import. The constructor fills the type, flags,
 * id, file names and placement, while Title, AssetId and Clips stay null until set. Two factory
 * methods preset the video cases.
 */
using Pelberia.Data;
using LanvaLix.Editor;
using System;
using System.Collections.Generic;

namespace Pelberia.Editor.Model.Events;

public class EditDataEventArgs : EventArgs
{
    public string EditId { get; set; }
    public string Title { get; set; }
    /// <summary>
    /// Private setter, so only the constructor assigns EditType.
    /// </summary>
    public EditType EditType { get; private set; }
    public bool IsImportVideo { get; }
    public bool IsLiveCapture { get; }
    public string AssetId { get; set; }
    public IEnumerable<string> VideoFileNames { get; }
    public CustomerClipState[] Clips { get; set; }
    public PanelPlacement? Placement { get; }

    public EditDataEventArgs(EditType editType, bool isImportVideo = false, bool isLiveCapture = false, string editId = null, IEnumerable<string> videoFileNames = null, PanelPlacement? placement = null)
    {
        EditType = editType;
        IsImportVideo = isImportVideo;
        EditId = editId;
        IsLiveCapture = isLiveCapture;
        VideoFileNames = videoFileNames;
        Placement = placement;
    }

    public static EditDataEventArgs ForLiveCapture(PanelPlacement? placement = null)
    {
        // Live capture: EditType.Video with IsLiveCapture true, IsImportVideo false, and a null
        // edit id and file list.
        return new EditDataEventArgs(EditType.Video, false, true, placement: placement);
    }

    public static EditDataEventArgs ForImportVideo(IEnumerable<string> videoFileNames = null, PanelPlacement? placement = null)
    {
        // Import: EditType.Video with IsImportVideo true and IsLiveCapture false; the file names
        // may stay null.
        return new EditDataEventArgs(EditType.Video, true, false, videoFileNames: videoFileNames, placement: placement);
    }
}
