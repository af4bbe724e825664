using System;
using System.Threading;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Core.Services;

/// <summary>
/// A short notice on top of the video views: a message that closes by itself once its time is up.
/// </summary>
public static class ToastNotificationExtensions
{
    /// <summary>
    /// Shows the text without waiting for it; it closes after the duration, or earlier by its OK
    /// button (the message boxes here always have one, so withClose asks for what they give).
    /// </summary>
    public static void ShowToastNotificationWithClose(this INotificationService notificationService, string text, TimeSpan duration, bool withClose)
    {
        var timeout = new CancellationTokenSource(duration);
        _ = notificationService
            .ShowMessage(text, "", MessageButtons.OK, MessageIcon.None, cancellation: timeout.Token)
            .ContinueWith(_ => timeout.Dispose());
    }
}
