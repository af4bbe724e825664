using System.Collections.Generic;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Enums;
using Pelberia.Editor.ViewModel.Abstract;

namespace Pelberia.Editor.ViewModel.Dialogs;

/// <summary>
/// TryGetInfoBubble also returns null for kinds marked not to show again, so callers should treat
/// null as hidden. Because RestoreAll skips those kinds, some bubbles can stay hidden after it
/// runs. Check CanHideAll or CanRestoreAll before offering either action.
/// </summary>
public interface IInfoBubbleProvider
{
    /// <summary>
    /// Returns shared info bubble instance, for infobubble bound ui controls.
    /// Does return null info bubbles which are marked as not show again, also.
    /// </summary>
    public Info.InfoBubbleViewModel? TryGetInfoBubble(InfoBubbleKind kind);
    
    /// <summary>
    /// Returns all info button visibilities in one flat collection with one go.
    /// Needed for example for advanced settings dialog.
    /// </summary>
    public IReadOnlyDictionary<InfoBubbleKind, bool> InfoButtonVisibilities { get; }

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
    /// Used to check against which subscripttion level info buttons need to be activated.
    /// </summary>
    public SubscriptionLevel Subscription { get;  }
}
