namespace Pelberia.Editor.Model.Configuration;

/// <summary>
/// The sorting each edits and assets grid was left with; null until the user sorts that grid.
/// </summary>
public class GridSortOptions : OptionsBase<GridSortOptions>
{
    public IList<SortDescription>? SourceEditsSortDescriptions { get; set; }

    public IList<SortDescription>? CustomerEditsSortDescriptions { get; set; }

    public IList<SortDescription>? DeletedEditsSortDescriptions { get; set; }

    public IList<SortDescription>? VideoAssetsSortDescriptions { get; set; }
}
