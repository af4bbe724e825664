/*
 * Batches arrange invalidations: each requested control joins a shared set, and one dispatcher
 * post at Render priority later invalidates the arrange of every collected control and then
 * empties the set. The list box helpers either route through that batch or reset ItemsSource.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.VisualTree;

namespace Pelberia.Controls
{
    public static class InvalidationHackExtensions
    {
        /// <summary>
        /// The set drops duplicates, and the flag makes sure only one callback is posted per batch.
        /// For example, Schedule(A), Schedule(B), Schedule(A) before the callback runs gives one
        /// post that acts on A and B once each.
        /// </summary>
        private class ScheduleActionsToControls
        {
            public bool _scheduled = false;
            public HashSet<Control> _scheduledControls = new HashSet<Control>();
            public System.Action<Control> DoAction;
            public System.Action<Action> ScheduleStart;

            public void Schedule(Control control)
            {
                if (!_scheduledControls.Contains(control))
                    _scheduledControls.Add(control);
                if (!_scheduled)
                {
                    _scheduled = true;
                    ScheduleStart(()=>
                    {
                        foreach (var c in _scheduledControls)
                            DoAction(c);
                        _scheduledControls.Clear();
                        // The flag is reset only after the set is cleared, so a Schedule call
                        // after this starts a new post.
                        _scheduled = false;
                    });
                }
            }
        }

        private static ScheduleActionsToControls? _invalidateHack = null;

        [Obsolete("Not needed")]
        public static void InvalidateHack(this Control control)
        {
            // The shared batcher is created on first use and reused by every later call.
            if (_invalidateHack == null)
            {
                _invalidateHack = new ScheduleActionsToControls()
                {
                    ScheduleStart = a => global::Avalonia.Threading.Dispatcher.UIThread.Post(() => a(), global::Avalonia.Threading.DispatcherPriority.Render),
                    DoAction = c => c.InvalidateArrange(),
                };
            }
            _invalidateHack!.Schedule(control);
        }

        [Obsolete("Not needed")]
        public static void InvalidateLBItemRenderHack(this ListBox listbox) => InvalidateHack(listbox);
        /// <summary>
        /// Detaching the same source and attaching it again makes the list box drop its items and
        /// build them again from the source.
        /// </summary>
        public static void ForceReInvalidateAllLBItemsHack(this ListBox listbox)
        {
            var items = listbox.ItemsSource;
            listbox.ItemsSource = null;
            listbox.ItemsSource = items;
        }

    }
}
