/*
 * Defines a PubSubEvent whose payload holds a window and a WindowShowType, both fixed when the
 * arguments are created.
 */
using System;
using Avalonia.Controls;
using Pelberia.Editor.Infrastructure.Events;

namespace Pelberia.Editor.View.Abstraction
{
    public class WindowShowEvent : PubSubEvent<WindowShowEventArgs>
    {
    }

    public class WindowShowEventArgs : EventArgs
    {
        public Window Window { get; }
        public WindowShowType Type { get; }

        public WindowShowEventArgs(Window window, WindowShowType type)
        {
            Window = window;
            Type = type;
        }
    }
}
