/*
 * Inert offline filter: it reports unavailable, always gives a minimum possessions count of 0
 * while ignoring writes, and has no texts and no clear command.
 */
using System.Windows.Input;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels;

public class ReportsSetDisabledOfflineFilterViewModel : ViewModelBase, IReportsSetOfflineFilterViewModel
{
    public bool IsAvailable => false;

    public int MinPossessionsCount
    {
        get => 0;
        set {}
    }

    public string? NoDataText => null;

    public string? ClearCommandText => null;

    public ICommand? ClearCommand => null;
}
