
namespace Pelberia.Editor.ViewModel.Dialogs;

/// <summary>
/// Chooses which content an export covers.
/// </summary>
public enum ExportContent
{
    /// <summary>
    /// Export video segments that either don't have clip assigned (were cut away)
    /// or belong to a clip with <see cref="Editor.Model.Data.LogClipStatus.NoUse"/> status
    /// </summary>
    FullEdit,

    SelectedClips
}

public enum ExportContentFullEditDetail
{
    AllClips,
    VideoSegments
}
