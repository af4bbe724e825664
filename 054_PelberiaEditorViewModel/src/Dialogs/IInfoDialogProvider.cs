using System.Collections.Generic;
using System.Reactive;
using ReactiveUI;
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Editor.ViewModel.Dialogs;

/// <summary>
/// Mirrors IInfoBubbleProvider but is keyed by InfoDialogKind and has its own
/// InfoButtonVisibilities, HideAll and RestoreAll. Check CanShow before calling ShowInfoDialog, and
/// ShowInfoDialogCommand offers the same action for bindings. Each SetDoNotShowAgain call triggers
/// a save of the application config.
/// </summary>
public interface IInfoDialogProvider
{
    /// <summary>
    /// Shows the infobubble via the remembered infobubble content.
    /// </summary>
    ReactiveCommand<InfoDialogKind, Unit> ShowInfoDialogCommand { get; }

    /// <summary>
    /// Returns all info button visibilities in one flat collection with one go.
    /// Needed for example for advanced settings dialog.
    /// </summary>
    IReadOnlyDictionary<InfoDialogKind, bool> InfoButtonVisibilities { get; }

    /// <summary>
    /// Indicates if manual operation HideAll() has any effect to gui, or not.
    /// </summary>
    public bool CanHideAll { get; }

    /// <summary>
    /// Indicates if manual operation RestoreAll() has any effect to gui, or not.
    /// </summary>
    public bool CanRestoreAll { get; }

    /// <summary>
    /// Hides all Info buttons/bubbles if not already hidden.
    /// </summary>
    public void HideAll();

    /// <summary>
    /// Restores all Info buttons/bubbles if not already shown.
    /// Does not restore info bubbles which are marked as not show again.
    /// </summary>
    public void RestoreAll();

    /// <summary>
    /// Returns true is InfoDialog can be shown.
    /// </summary>
    public bool CanShow(InfoDialogKind kind);

    /// <summary>
    /// Shows info dialog of given kind.
    /// </summary>
    public void ShowInfoDialog(InfoDialogKind kind);
    
    /// <summary>
    /// Marks info dialog of given kind as do not show again.
    /// Does trigger save of application config.
    /// </summary>
    public bool SetDoNotShowAgain(InfoDialogKind kind);
}
