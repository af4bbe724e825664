using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Editor.Infrastructure.Events;

/// <summary>
/// Holds actions until Loaded becomes true, then a background task runs them in order.
/// </summary>
public class EventsQueue
{
    private readonly List<Action> _queue = new List<Action>();
    private readonly ManualResetEvent _loadedEvent = new ManualResetEvent(false);
    /// <summary>
    /// Plain field written without synchronisation; Queue reads it under the queue's lock.
    /// </summary>
    private bool _loaded;

    public EventsQueue()
    {
        StartListening();
    }

    public void Queue(Action handler)
    {
        // Checked and added under the lock the listener takes the queue with, so a handler is
        // either taken by the listener or, once loaded, run at once on the calling thread.
        lock (_queue)
        {
            if (!Loaded)
            {
                _queue.Add(handler);
                return;
            }
        }

        handler();
    }

    public bool Loaded
    {
        get
        {
            return _loaded;
        }
        set
        {
            // Setting the same value again does nothing, so no extra listener is started.
            if (_loaded == value)
            {
                return;
            }

            _loaded = value;

            if (value)
            {
                _loadedEvent.Set();
            }
            else
            {
                // Going back to not-loaded arms a fresh listener for the next time the queue is
                // loaded.
                _loadedEvent.Reset();

                StartListening();
            }
        }
    }

    /// <summary>
    /// Each listener blocks a pool thread until the event is set.
    /// </summary>
    private void StartListening()
    {
        Task.Factory.StartNew(() =>
        {
            _loadedEvent.WaitOne();

            // The held actions are taken out, so a later load runs only those queued after them.
            List<Action> queued;
            lock (_queue)
            {
                queued = _queue.ToList();
                _queue.Clear();
            }

            if (!queued.Any())
            {
                return;
            }

            foreach (var action in queued)
            {
                action();
            }
        });
    }
}
