/*
 * Attaches a video player's host control to a native control presenter by adding it to both the
 * logical and visual child lists, and detaches it again on destroy. The generic helpers work on
 * either tree through selector delegates. Before adding, they pull the host out of any other
 * parent, so one host can move between presenters.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using Pelberia.Baseball.Controls.Native;
using Pelberia.Baseball.VideoPlayer.Avalonia;
using Pelberia.Controls.Native;
using System;
using System.Collections.Generic;

namespace Pelberia.Baseball.App
{
    public class VideoControlHandler : INativeControlHandler
    {
        private readonly IUIMultiAngleVideoPlayerFacade _player;

        public VideoControlHandler(object token, IUIMultiAngleVideoPlayerFacade player)
        {
            _player = player;
        }

        public object Create(Window mainWindow, NativeControlPresenter control)
        {
            var nativeHost = _player.VideoHost;
            SafeAddChild<ILogical>(control, c => c.LogicalChildren, nativeHost, c => c.LogicalParent);
            SafeAddChild<Visual>(control, c => c.GetVisualChildren(), nativeHost, c => c.GetVisualParent());
            return nativeHost;
        }

        public void Destroy(object nativeControl)
        {
            var control = nativeControl as Control;
            var parent = control.Parent as NativeControlPresenter;
            SafeRemoveChild<Visual>(parent, (p) => p.GetVisualChildren(), control);
            SafeRemoveChild<ILogical>(parent, (p) => p.LogicalChildren, control);
            ((ISetInheritanceParent)control).SetParent(null);
        }
        public void Resize(object nativeControl, Rect bounds)
        {
        }
        public void SetVisibility(object nativeControl, bool isvisible)
        {
        }

        /// <summary>
        /// The children and parent selectors pick the tree. If the child already has a parent other
        /// than this one, it is first removed from that parent's list. For example, a host still
        /// under presenter A is taken out of A before it joins B. A child already in the list is
        /// not added a second time.
        /// </summary>
        private void SafeAddChild<T>(T parent, Func<T, IEnumerable<T>> children, T child, Func<T, T> childParent) where T : class
        {
            var l = children(parent) as AvaloniaList<T>;
            var p = childParent(child);
            if (p != null && !p.Equals(parent))
            {
                SafeRemoveChild(p, children, child);
            }
            if (!l.Contains(child))
                l.Add(child);
        }
        private void SafeRemoveChild<T>(T parent, Func<T, IEnumerable<T>> children, T child) where T : class
        {
            var l = children(parent) as AvaloniaList<T>;
            if (l.Contains(child))
                l.Remove(child);
        }
    }
}
