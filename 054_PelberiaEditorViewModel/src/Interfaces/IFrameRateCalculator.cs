/*
 * Publishes frame rate values as an observable, controlled with Start, Stop and Reset; it is
 * disposable.
 */
using Pelberia.Editor.ViewModel.Model;

namespace Pelberia.Editor.ViewModel.Interfaces
{
	public interface IFrameRateCalculator : IDisposable, IObservable<FrameRate>
    {
        void Start();
        void Stop();
        void Reset();
    }
}
