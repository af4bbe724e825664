/*
 * Offline filter options for a report set: a settable minimum possession count, a no-data text,
 * and a clear command with its label.
 */
using System;
using System.Windows.Input;

namespace TelvaRia.Core.ViewModels
{
    public interface IReportsSetOfflineFilterViewModel : IDisposable
    {
        bool IsAvailable { get; }
        int MinPossessionsCount { get; set; }
        string NoDataText { get; }
        string ClearCommandText { get; }
        ICommand ClearCommand { get; }
    }
}
