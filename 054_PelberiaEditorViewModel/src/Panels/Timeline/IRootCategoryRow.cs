namespace Pelberia.Editor.ViewModel.Panels.Timeline;

/// <summary>
/// Marks a category row at the root of the timeline, which is not a parent of tag definition rows.
/// </summary>
public interface IRootCategoryRow
{
}
