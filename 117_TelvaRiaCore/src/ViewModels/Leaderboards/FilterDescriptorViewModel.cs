/*
 * Holds a filter's name and two summary texts, all fixed at construction.
 */
using ReactiveUI;

namespace TelvaRia.Core.ViewModels.Leaderboards;

public class FilterDescriptorViewModel : ReactiveObject
{
    private bool _isLastItem;

    public FilterDescriptorViewModel(string name, string summary, string shortSummary)
    {
        Name = name;
        Summary = summary;
        ShortSummary = shortSummary;
    }

    public string Name { get; }

    public string Summary { get; }

    public string ShortSummary { get; }

    /// <summary>
    /// Raises a change notification only when the value actually differs.
    /// </summary>
    public bool IsLastItem
    {
        get => _isLastItem;
        set => this.RaiseAndSetIfChanged(ref _isLastItem, value);
    }
}
