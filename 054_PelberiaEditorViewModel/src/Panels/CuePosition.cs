/*
 * Names the two positions a cue can take: Start or End.
 */
namespace Pelberia.Editor.ViewModel.Panels;

public enum CuePosition
{
    Start,
    End
}
