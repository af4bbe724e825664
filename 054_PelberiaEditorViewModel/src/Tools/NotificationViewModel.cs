/*
 * Notification bubble whose dismissal only runs the settable OnDismiss callback, and does nothing
 * while that is null.
 */
using System;

using Pelberia.Editor.ViewModel.Dialogs.Info;

namespace Pelberia.Editor.ViewModel.Tools;

public class NotificationViewModel : InfoBubbleViewModel
{
    public Action? OnDismiss { get; set; }

    public Guid Id { get; set; }

    protected override void Dismiss()
        => OnDismiss?.Invoke();
}
