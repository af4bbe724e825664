/*
 * Wires synchronization steps into a linear observable chain. The start step is created around a
 * connectivity awaiter, and each Chain call subscribes the new step to the previous last step.
 * Build subscribes a terminal observer that marks each context completed. Every subscription and
 * the awaiter are collected in one CompositeDisposable, which Build returns along with the start
 * step, and disposing it tears down the whole chain. Build must come after all Chain calls,
 * because the end is attached to whatever step is last at that point.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Pelberia.Data.Local;
using Pelberia.Data.Utils;
using Pelberia.Data.Web;

namespace Pelberia.Data.Composition.OfflineSupport.Synchronization
{
    public class SynchronizationChainEnd : IObserver<SynchronizationContext>
    {
        public void OnNext(SynchronizationContext context)
        {
            Logger.Verbose("#" + context.Id + ": sync chain ended");
            context.MarkAsCompleted();
        }

        public void OnError(Exception error) {}
        public void OnCompleted() {}
    }

    public class SynchronizationChainFactory
    {
        private readonly SynchronizationChainStart _first;
        private IObservable<SynchronizationContext> _last;

        /// <summary>
        /// Length counts only the steps added through Chain, not the start or the end.
        /// </summary>
        internal int Length { get; private set; }
        private readonly CompositeDisposable _compositeDisposable = new();

        public SynchronizationChainFactory(IUserContext userContext, IOnline online, IOffline offline)
        {
            var onlineAwaiter = new ServiceConnectivityAwaiter(online.WhenServiceBecomesAvailable);
            _compositeDisposable.Add(onlineAwaiter);
            var firstStep = new SynchronizationChainStart(userContext, onlineAwaiter, online, offline);

            _first = firstStep;
            _last = firstStep;
        }

        public SynchronizationChainFactory Chain(SynchronizationChainStep nextChainStep)
        {
            _compositeDisposable.Add(_last.Subscribe(nextChainStep));
            _last = nextChainStep;
            Length++;

            return this;
        }

        public (SynchronizationChainStart first, CompositeDisposable compositeDisposable) Build()
        {
            var last = new SynchronizationChainEnd();
            // The Rx Delay shifts every context that reaches the end by five seconds before
            // MarkAsCompleted runs.
            _compositeDisposable.Add(_last.Delay(TimeSpan.FromSeconds(5)).Subscribe(last));

            return (_first, _compositeDisposable);
        }
    }
}
