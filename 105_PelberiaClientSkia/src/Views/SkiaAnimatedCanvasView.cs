/*
 * Runs storyboard animations on a grid canvas. RegisterStoryboardEvent adds, removes or completes
 * storyboards under a write lock, then starts or stops an Rx timer on the task pool. Each tick
 * calls PeriodicHandler, which steps every storyboard, drops those that finished and redraws. The
 * timer exists only while at least one storyboard remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using Pelberia.Client.Skia.Animations;
using Pelberia.Client.Skia.Interfaces;

namespace Pelberia.Client.Skia.Views;

public class SkiaAnimatedCanvasView<T> : SkiaGridCanvasView<T>, ICanvasAnimatedControl
    where T : System.ComponentModel.INotifyPropertyChanged
{
    /// <summary>
    /// Every access goes through _syncLock, because the timer callback runs on the task pool while
    /// registrations can come from other threads.
    /// </summary>
    private readonly List<Storyboard> _storyboards = [];
    private readonly ReaderWriterLockSlim _syncLock = new();
    /// <summary>
    /// Set only while _storyboards is non-empty; created in RegisterStoryboardEvent and disposed
    /// whenever the list empties.
    /// </summary>
    private IDisposable _timer;
    /// <summary>
    /// Read when the timer is created and when Setup runs, so a change affects only storyboards
    /// begun later and only once a new timer is created.
    /// </summary>
    public double TickTimeMs { get; set; } = 33;

    private void PeriodicHandler()
    {
        // The upgradeable read lock lets RemoveCompleted upgrade to the write lock without
        // releasing it; only one thread can hold upgradeable mode at a time.
        _syncLock.EnterUpgradeableReadLock();
        try
        {
            if (!_storyboards.Any())
            {
                return;
            }

            List<Storyboard> completedStoryBoards = null;
            foreach (Storyboard storyboard in _storyboards)
            {
                // A true result from Step marks the storyboard as finished. Finished storyboards
                // are collected first because removing from a list while enumerating it throws.
                if (storyboard.Step())
                {
                    completedStoryBoards ??= [];

                    completedStoryBoards.Add(storyboard);
                }
            }

            RemoveCompleted(completedStoryBoards);
            // Runs on the timer's task-pool thread after every tick that had storyboards.
            InvalidateVisual();
        }
        finally
        {
            _syncLock.ExitUpgradeableReadLock();
        }
    }

    private void RemoveCompleted(List<Storyboard> completedStoryBoards)
    {
        if (completedStoryBoards == null)
        {
            return;
        }

        // This upgrades the caller's upgradeable read lock.
        _syncLock.EnterWriteLock();
        try
        {
            foreach (Storyboard storyboard in completedStoryBoards)
            {
                _storyboards.Remove(storyboard);
            }

            if (!_storyboards.Any())
            {
                // Disposing the timer from inside its own callback ends the ticks once the last
                // storyboard has completed.
                _timer?.Dispose();
                _timer = null;
            }
        }
        finally
        {
            _syncLock.ExitWriteLock();
        }
    }

    public void RegisterStoryboardEvent(StoryboardEvent stbEvent)
    {
        if (stbEvent == null)
        {
            return;
        }

        _syncLock.EnterWriteLock();
        try
        {
            switch (stbEvent.Type)
            {
                case StoryboardEvent.EventType.Begin:
                    if (!_storyboards.Contains(stbEvent.Storyboard))
                    {
                        _storyboards.Add(stbEvent.Storyboard);
                    }

                    // Setup is called even when the storyboard is already registered; Continue
                    // re-adds a storyboard without it.
                    stbEvent.Storyboard.Setup(TickTimeMs);
                    break;

                case StoryboardEvent.EventType.Continue:
                    if (!_storyboards.Contains(stbEvent.Storyboard))
                    {
                        _storyboards.Add(stbEvent.Storyboard);
                    }

                    break;

                case StoryboardEvent.EventType.End:
                    if (_storyboards.Contains(stbEvent.Storyboard))
                    {
                        _storyboards.Remove(stbEvent.Storyboard);
                    }

                    // Complete runs even if the storyboard was not in the list.
                    stbEvent.Storyboard.Complete();
                    break;

                case StoryboardEvent.EventType.Pause:
                    // Pause removes without calling Complete, so Continue can later put the
                    // storyboard back without Setup.
                    _storyboards.Remove(stbEvent.Storyboard);
                    break;

                case StoryboardEvent.EventType.Clean:
                    // Clean completes every storyboard before clearing the list.
                    _storyboards.ForEach(s => s.Complete());
                    _storyboards.Clear();
                    break;
            }

            // Runs for every event type, so the timer matches whether any storyboard remains. The
            // first tick fires at once because the due time is zero.
            if (_storyboards.Any())
            {
                // The ??= keeps a single timer, and a running timer keeps the period it started
                // with.
                _timer ??= Observable.Timer(TimeSpan.Zero, TimeSpan.FromMilliseconds(TickTimeMs), TaskPoolScheduler.Default)
                    .Subscribe(_ => PeriodicHandler());
            }
            else
            {
                _timer?.Dispose();
                _timer = null;
            }
        }
        finally
        {
            _syncLock.ExitWriteLock();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The timer is disposed before the lock so no further tick tries to enter a disposed
            // lock.
            _timer?.Dispose();
            _syncLock?.Dispose();
        }

        base.Dispose(disposing);
    }
}
