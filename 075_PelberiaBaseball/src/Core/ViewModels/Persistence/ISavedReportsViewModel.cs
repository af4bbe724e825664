namespace Pelberia.Baseball.Core.ViewModels.Persistence;

/// <summary>
/// The saved reports page that the main window navigates to.
/// </summary>
public interface ISavedReportsViewModel : IRootViewModel
{
    /// <summary>
    /// Whether the "my reports" tab is shown (else the shared reports tab).
    /// </summary>
    bool IsMyReportTab { get; set; }
}
