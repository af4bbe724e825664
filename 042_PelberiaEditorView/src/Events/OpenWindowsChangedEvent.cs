/*
 * Defines a pub-sub event that announces a window opening or closing. Each factory sets one of the
 * two window properties and leaves the other null, which tells subscribers which case occurred.
 */
using System;
using Avalonia.Controls;
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.View.Events;

public class OpenWindowsChangedEvent : PubSubEvent<OpenWindowsChangedEventArgs>
{
}

public class OpenWindowsChangedEventArgs : EventArgs
{
    public Window? OpenedWindow { get; private set; }
    public Window? ClosedWindow { get; private set; }

    public static OpenWindowsChangedEventArgs Opened(Window window) => new() {OpenedWindow = window};
    public static OpenWindowsChangedEventArgs Closed(Window window) => new() {ClosedWindow = window};
}
