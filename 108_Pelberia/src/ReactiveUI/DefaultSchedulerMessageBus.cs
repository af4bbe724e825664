using Splat;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace ReactiveUI
{
    /// <summary>
    /// The built-in MessageBus
    /// </summary>
    public class DefaultSchedulerMessageBus : IMessageBus, IEnableLogger
    {
        /// <summary>
        /// Holds a strong reference to the object and always reports it as alive.
        /// </summary>
        internal class NotAWeakReference
        {
            public NotAWeakReference(object target) => Target = target;

            public object Target { get; private set; }

            public bool IsAlive { get => true; }
        }

        /// <summary>
        /// Keyed by message type and contract, so a null contract and each named contract are
        /// separate channels of the same type.
        /// </summary>
        private readonly Dictionary<(Type, string), NotAWeakReference> _messageBus =
            new Dictionary<(Type, string), NotAWeakReference>();

        private readonly IDictionary<(Type, string), IScheduler> _schedulerMappings =
            new Dictionary<(Type, string), IScheduler>();

        /// <summary>
        /// Used for any type and contract pair that has no scheduler from RegisterScheduler.
        /// </summary>
        public IScheduler DefaultScheduler { get; set; } = CurrentThreadScheduler.Instance;

        public static DefaultSchedulerMessageBus Current { get; set; } = new DefaultSchedulerMessageBus();

        /// <summary>
        /// Registers the scheduler.
        /// </summary>
        /// <param name="scheduler">The scheduler.</param>
        /// <param name="contract">The contract.</param>
        public void RegisterScheduler<T>(IScheduler scheduler, string contract = null) => _schedulerMappings[(typeof(T), contract)] = scheduler;

        /// <summary>
        /// Listens to all messages of a specific Type and Contract
        /// </summary>
        /// <param name="contract">Specifies the contract used to send the message. Usually, This will
        /// be null, but is a way to have two "channels" of communication
        /// of the same type/message (see Limitations in ReadMe.md)</param>
        /// <returns>An Observable which will fire when a message is
        /// received.</returns>
        public IObservable<T> Listen<T>(string contract = null)
        {
            this.Log().Info(CultureInfo.InvariantCulture, "Listening to {0}:{1}", typeof(T), contract);
            // The subject starts with default(T), so Skip(1) hides that first value or the latest
            // sent value from new listeners; it does not hide later messages.
            return SetupSubjectIfNecessary<T>(contract).Skip(1);
        }

        /// <summary>
        /// Listens the including latest.
        /// </summary>
        /// <param name="contract">The contract.</param>
        public IObservable<T> ListenIncludeLatest<T>(string contract = null)
        {
            this.Log().Info(CultureInfo.InvariantCulture, "Listening to {0}:{1}", typeof(T), contract);
            // The latest message, or default(T) if none has been sent, reaches the listener as
            // soon as it subscribes.
            return SetupSubjectIfNecessary<T>(contract);
        }

        /// <summary>
        /// Checks if an observer is registered for a specific type of message
        /// </summary>
        /// <param name="type">The type of the message sent</param>
        /// <param name="contract">The contract.</param>
        /// <returns>True if an observer is registered</returns>
        public bool IsRegistered(Type type, string contract = null)
        {
            bool ret = false;
            // IsRegistered always returns true once anything has listened, sent or registered a
            // source for the pair, because entries are never released.
            WithMessageBus(type, contract, (mb, item) => ret = (mb.ContainsKey(item) && mb[item].IsAlive));
            return ret;
        }

        /// <summary>
        /// Registers a message source, which can publish messages on-demand
        /// via publish
        /// </summary>
        /// <param name="source">The Observable to listen to</param>
        /// <param name="contract">The contract.</param>
        /// <returns>A Disposable which, when disposed, will cause the Messagebus
        /// to forget about the registration (i.e. unsubscribe from the source)</returns>
        public IDisposable RegisterMessageSource<T>(IObservable<T> source, string contract = null)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // Completion or an error from the source passes through to the shared subject and ends
            // the channel for every listener.
            return source.Subscribe(SetupSubjectIfNecessary<T>(contract));
        }

        /// <summary>
        /// Publishes a message to all listeners of that message type and contract.
        /// </summary>
        /// <param name="message">The message to send</param>
        /// <param name="contract">Specifies the contract used to send the message. Usually, This will
        /// be null, but is a way to have two "channels" of communication
        /// of the same type/message (see Limitations in ReadMe.md)</param>
        public void SendMessage<T>(T message, string contract = null) => SetupSubjectIfNecessary<T>(contract).OnNext(message);

        private ISubject<T> SetupSubjectIfNecessary<T>(string contract)
        {
            ISubject<T> ret = null;
            WithMessageBus(typeof(T), contract,
                (mb, item) =>
                {
                    // IsAlive is always true for NotAWeakReference, so an existing subject is
                    // always reused.
                    if (mb.TryGetValue(item, out var scheduledSubject) && scheduledSubject.IsAlive)
                    {
                        ret = (ISubject<T>)scheduledSubject.Target;
                        return;
                    }

                    // The BehaviorSubject keeps the latest value, and the ScheduledSubject
                    // delivers to observers on the channel's scheduler.
                    ret = new ScheduledSubject<T>(GetScheduler(item), null, new BehaviorSubject<T>(default(T)));
                    mb[item] = new NotAWeakReference(ret);
                });
            return ret;
        }

        private void WithMessageBus(Type type, string contract, Action<Dictionary<(Type, string), NotAWeakReference>, (Type, string)> block)
        {
            // Lookup and creation run under one lock, so two threads asking for the same pair get
            // the same subject.
            lock (_messageBus)
            {
                var item = (type, contract);
                block(_messageBus, item);
                // Cleanup only removes entries whose IsAlive is false, which never happens for
                // NotAWeakReference.
                if (_messageBus.ContainsKey(item) && !_messageBus[item].IsAlive)
                {
                    _messageBus.Remove(item);
                }
            }
        }

        private IScheduler GetScheduler((Type, string) item)
        {
            _schedulerMappings.TryGetValue(item, out var scheduler);
            return scheduler ?? DefaultScheduler;
        }
    }
}
