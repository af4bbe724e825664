/*
 * Immutable snapshot of an export's position in a batch of templates, with the current template's
 * title and a derived percentage.
 */
namespace Pelberia.Editor.ViewModel.ViewModel.Tagging;

public sealed class TaggingTemplateExportProgress
{
    public TaggingTemplateExportProgress(int currentItemIndex, int totalItems, string templateTitle)
    {
        CurrentItemIndex = currentItemIndex;
        TotalItems = totalItems;
        TemplateTitle = templateTitle;
    }

    public int CurrentItemIndex { get; }
    public int TotalItems { get; }
    public string TemplateTitle { get; }
    /// <summary>
    /// A total of zero gives 0 rather than dividing by zero. For 3 of 8, 37.5 rounds to even
    /// through Convert.ToInt32, giving 38.
    /// </summary>
    public int ProgressPercent => TotalItems == 0 ? 0 : Convert.ToInt32((CurrentItemIndex) * 100.0 / TotalItems);
}
