/*
 * Offline minimum-possessions filter. It starts at a threshold of 25 and has fixed texts
 * explaining that rows are hidden below the threshold. Its command sets the threshold to 0.
 */
using System.Windows.Input;
using ReactiveUI;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels;

public class ReportsSetOfflineFilterViewModel : ViewModelBase, IReportsSetOfflineFilterViewModel
{
    private const string DefaultNoDataText = "Some rows are hidden because they are below the Min. Possessions filter.";
    private const string DefaultClearCommandText = "Click here to set the Min. Possessions to 0";
    private const int DefaultMinPossessionsCount = 25;

    private int _minPossessionsCount;

    public ReportsSetOfflineFilterViewModel()
    {
        MinPossessionsCount = DefaultMinPossessionsCount;
        NoDataText = DefaultNoDataText;
        ClearCommandText = DefaultClearCommandText;
        ClearCommand = ReactiveCommand.Create(Clear);
    }

    public bool IsAvailable => true;

    public int MinPossessionsCount
    {
        get => _minPossessionsCount;
        // The change notification is raised only when the value actually differs.
        set => this.RaiseAndSetIfChanged(ref _minPossessionsCount, value);
    }

    public string NoDataText { get; }

    public string ClearCommandText { get; }

    public ICommand ClearCommand { get; }

    /// <summary>
    /// Setting 0 is what the clear command's text promises. Running it again when the value is
    /// already 0 raises no change.
    /// </summary>
    private void Clear()
    {
        MinPossessionsCount = 0;
    }
}
