/*
 * Implements IFrameRateCalculator without doing any work: Start, Dispose and the shared
 * StopOrReset behind Stop and Reset have empty bodies, and Subscribe subscribes to an empty
 * FrameRate sequence without attaching the given observer, so that observer receives nothing.
 */
using System;
using System.Reactive.Subjects;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;

namespace Pelberia.Editor.View.Utilities;

internal class FrameRateCalculator : IFrameRateCalculator
{
    public FrameRateCalculator()
    {
    }

    public void Start()
    {
    }

    public void Stop()
    {
        StopOrReset(stop: true);
    }

    public void Reset()
    {
        StopOrReset(stop: false);
    }

    private void StopOrReset(bool stop)
    {

    }

    public void Dispose()
    {
    }

    public IDisposable Subscribe(IObserver<FrameRate> observer)
    {
        return System.Reactive.Linq.Observable.Empty<FrameRate>().Subscribe();
    }
}
