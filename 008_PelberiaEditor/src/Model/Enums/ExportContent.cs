/*
 * Chooses which clips or video segments an export includes.
 */
namespace Pelberia.Editor.Model.Enums;

public enum ExportContent
{
    AllClips,
    AllVideoSegments,
    SelectedClips
}
