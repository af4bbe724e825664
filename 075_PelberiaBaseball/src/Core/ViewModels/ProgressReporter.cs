/*
 * Shows busy text on a view model as the latest status plus the time elapsed since construction,
 * set on the UI thread. Report(string) stores the status and refreshes, Report() refreshes with
 * the stored one, and Dispose stops the clock and blocks further updates.
 */
using System;
using System.Diagnostics;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels;

internal sealed class ProgressReporter : IProgress<string>, IDisposable
{
    private readonly ViewModelBase _viewModel;
    private string _lastStatus;
    private bool _disposed;

    public Stopwatch StopWatch { get; } = new Stopwatch();

    internal ProgressReporter(ViewModelBase viewModel)
    {
        _viewModel = viewModel;
        StopWatch.Start();
    }

    ~ProgressReporter()
    {
        Dispose();
    }

    public void Report()
    {
        if (_disposed)
        {
            return;
        }

        ViewModelBase.EnsureInvokeOnUI(() =>
        {
            // Checked again because disposal can happen before the UI callback runs.
            if (_disposed)
            {
                return;
            }

            // E.g. status "Loading" after 65 seconds shows "Loading 00:01:05".
            _viewModel.ChangeBusyContent(_lastStatus + " " + StopWatch.Elapsed.ToString(@"hh\:mm\:ss"));
        });
    }

    public void Report(string value)
    {
        _lastStatus = value;
        Report();
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        _disposed = true;
        if (StopWatch.IsRunning)
        {
            StopWatch.Stop();
        }
    }
}
