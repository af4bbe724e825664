namespace Pelberia.Editor.ViewModel.Panels.Timeline;

/// <summary>
/// Marks a row whose incidents select the whole clip rather than one of its tags.
/// </summary>
public interface IWholeClipSelectionRow
{
}
