/*
 * Shows message boxes as modal MessageBoxWindow dialogs over the main window. Every public
 * overload funnels into one of the ShowCustomMessage variants. These build the window on the UI
 * thread through Dispatcher.UIThread.InvokeAsync at MaxValue priority and hand back a task that
 * finishes with the window's result. The result is a bool? for button sets chosen by
 * MessageButtons, and an int? for windows built from explicit button captions.
 */
namespace Pelberia.VideoExpress.Services;

using System.Threading.Tasks;
using Avalonia;
using Avalonia.Threading;
using Pelberia.Common.Services;
using Pelberia.VideoExpress.App.Views;
using Pelberia.VideoExpress.Text;

public sealed class NotificationService : INotificationServiceEx
{
    /// <summary>
    /// The dialog's task is discarded, so this call returns while the box is still open.
    /// </summary>
    public void ShowMessage(string message) => 
        ShowMessage(message, string.Empty, MessageButtons.OK, MessageIcon.None);

    public Task<bool?> ShowMessage(string text, string caption = "", 
        MessageButtons buttons = MessageButtons.OK, MessageIcon icon = MessageIcon.None,
        IReadOnlyList<string>? buttonCaptions = null, IReadOnlyList<string>? buttonToolTips = null,
        CancellationToken cancellation = default)
    {
        // A null caption list passes through as null rather than as an empty array.
        return ShowCustomMessage(text, caption, buttons, icon, buttonCaptions?.ToArray());
    }

    public Task<int?> ShowMessage(string text, string caption, MessageIcon icon,
        IReadOnlyList<string> buttonCaptions, IReadOnlyList<string>? buttonToolTips = null,
        CancellationToken cancellation = default)
    {
        return ShowCustomMessage(text, caption, icon, buttonCaptions.ToArray());
    }

    public Task<bool?> ShowCustomMessage(string text, string caption, 
        MessageButtons buttons = MessageButtons.OK, 
        MessageIcon icon = MessageIcon.None, string[]? buttonCaptions = null)
    {
        return Dispatcher.UIThread.InvokeAsync(() =>
        {
            var window = new MessageBoxWindow(text, caption, buttons, icon, buttonCaptions);
            return window.ShowDialog<bool?>(Avalonia.Application.Current.MainWindow());
        }, DispatcherPriority.MaxValue);
    }

    public Task<int?> ShowCustomMessage(string text, string caption, 
        MessageIcon icon, string[] buttonCaptions)
    {
        return Dispatcher.UIThread.InvokeAsync(() =>
        {
            var window = new MessageBoxWindow(text, caption, icon, buttonCaptions);
            return window.ShowDialog<int?>(Avalonia.Application.Current.MainWindow());
        }, DispatcherPriority.MaxValue);
    }

    /// <summary>
    /// Same as the string overload but renders RichText content, and here the captions may be null.
    /// </summary>
    public Task<int?> ShowCustomMessage(RichText text, string caption,
        MessageIcon icon = MessageIcon.None, string[]? buttonCaptions = null)
    {
        return Dispatcher.UIThread.InvokeAsync(() =>
        {
            var window = new MessageBoxWindow(text, caption, icon, buttonCaptions);
            return window.ShowDialog<int?>(Avalonia.Application.Current.MainWindow());
        }, DispatcherPriority.MaxValue);
    }
}
