namespace Pelberia.Editor.ViewModel.Panels.Timeline;

/// <summary>
/// Marks a row that stands for a category of tags rather than a single tag; its incidents select the tags of the category.
/// </summary>
public interface ICategoryRow
{
}
