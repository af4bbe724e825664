namespace Pelberia.Editor.ViewModel.Panels.Timeline;

/// <summary>
/// Marks a row that gathers the clips of other rows (a group, a category, the untagged or custom edit clips row), so its incidents are not counted as tags of their own.
/// </summary>
public interface IAggregationRow
{
}
