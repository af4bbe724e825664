namespace Pelberia.Editor.ViewModel.Panels.Timeline;

/// <summary>
/// Marks a row whose selection takes in the incidents of its child rows.
/// </summary>
public interface IRowWithChildrenInSelection
{
}
