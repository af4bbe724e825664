/*
 * State messages carried over a ReactiveUI IMessageBus under an optional contract. The generic
 * class sends through the bus, exposes the stream with or without the latest value, and keeps the
 * newest message in _current through a subscription made in its constructor. Observers are wrapped
 * by AsWeakObservableFor with the caller's tracking target. Subclasses adapt it to no payload, two
 * values or three values packed in tuples, the fake variants do nothing, and a static class keeps
 * obsolete overloads that forward to the current API with a shared default target.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

using ReactiveUI;

namespace Pelberia.Common
{
    /// <summary>
    /// Does nothing: the observable completes at once with no items, Listen returns an empty
    /// disposable and Send is ignored.
    /// </summary>
    public sealed class FakeStateMessage : IStateMessage
    {
        public IObservable<object> AsObservable(object trackingTarget, bool includeLatest = true) => Observable.Empty<object>();

        public IDisposable Listen(object trackingTarget, Action callback) => Disposable.Empty;

        public void Send() { }
    }

    /// <summary>
    /// Same no-op behaviour for typed messages; both current-value getters return
    /// default(TMessage).
    /// </summary>
    public sealed class FakeStateMessage<TMessage> : IStateMessage<TMessage>
    {
        public IObservable<TMessage> AsObservable(object trackingTarget, bool includeLatest = true) => Observable.Empty<TMessage>();

        public TMessage GetCurrentOrDefault() => default;

        public Task<TMessage> GetCurrentOrDefaultAsync() => Task.FromResult<TMessage>(default);

        public IDisposable Listen(object trackingTarget, Action<TMessage> callback) => Disposable.Empty;

        public IDisposable ListenIncludeLatest(object trackingTarget, Action<TMessage> callback) => Disposable.Empty;

        public void Send(TMessage message) { }
    }

    /// <summary>
    /// Payload-free messages travel on the object channel: Send() sends null and Listen drops the
    /// payload before calling back.
    /// </summary>
    public sealed class MessageBusStateMessage : MessageBusStateMessage<object>, IStateMessage
    {
        public MessageBusStateMessage(IMessageBus bus, string contract) : base(bus, contract)
        {
        }

        public IDisposable Listen(object trackingTarget, Action callback) => Listen(trackingTarget, _ => callback());

        public void Send() => Send(null);
    }

    public class MessageBusStateMessage<TMessage> : IStateMessage<TMessage>
    {
        private readonly IMessageBus _bus;
        private readonly string _contract;
        private TMessage _current;

        private string Name => $"{_contract ?? ""}:{typeof(TMessage)}";

        /// <summary>
        /// The constructor subscribes with the latest value included, so _current holds whatever
        /// the bus has carried for this type and contract from construction on.
        /// </summary>
        public MessageBusStateMessage(IMessageBus bus, string contract = null)
        {
            _bus      = bus;
            _contract = contract;

            // NOTE: set _current as soon as possible
            AsObservableInternal().Subscribe(v => _current = v);
        }

        /// <summary>
        /// includeLatest picks ListenIncludeLatest over Listen; the chosen stream then passes
        /// through AsWeakObservableFor with the caller's tracking target.
        /// </summary>
        public IObservable<TMessage> AsObservable(object trackingTarget, bool includeLatest = true) =>
            AsObservableInternal(includeLatest).AsWeakObservableFor(trackingTarget);

        public IDisposable Listen(object trackingTarget, Action<TMessage> callback) => ListenInternal(trackingTarget, false, callback);

        public IDisposable ListenIncludeLatest(object trackingTarget, Action<TMessage> callback) => ListenInternal(trackingTarget, true, callback);

        /// <summary>
        /// Awaits the first value from the include-latest stream, whereas GetCurrentOrDefault
        /// returns the cached _current synchronously.
        /// </summary>
        public async Task<TMessage> GetCurrentOrDefaultAsync()
        {
            var result = await AsObservableInternal().Take(1).GetAwaiter();
            return result;
        }

        public TMessage GetCurrentOrDefault() => _current;

        /// <summary>
        /// Sends only through the bus; _current changes when the constructor's subscription sees
        /// the message, not here.
        /// </summary>
        public void Send(TMessage message) => _bus.SendMessage(message, _contract);

        /// <summary>
        /// Shared by Listen, ListenIncludeLatest and the tuple subclasses; disposing the result
        /// ends the callback subscription.
        /// </summary>
        protected IDisposable ListenInternal(object trackingTarget, bool includeLatest, Action<TMessage> callback)
        {
            var dispose = AsObservable(trackingTarget, includeLatest).Subscribe(callback);

            return dispose;
        }

        private IObservable<TMessage> AsObservableInternal(bool includeLatest = true)
        {
            IObservable<TMessage> listenObservable;
            if (includeLatest)
            {
                listenObservable = _bus.ListenIncludeLatest<TMessage>(_contract);
            }
            else
            {
                listenObservable = _bus.Listen<TMessage>(_contract);
            }

            return listenObservable;
        }
    }

    public sealed class MessageBusStateMessage<T1, T2> : MessageBusStateMessage<Tuple<T1, T2>>, IStateMessage<T1, T2>
    {
        public MessageBusStateMessage(IMessageBus bus, string contract = null) : base(bus, contract)
        {
        }

        /// <summary>
        /// The one-parameter lambda binds to the base ListenInternal that takes
        /// Action&lt;Tuple&lt;T1, T2&gt;&gt;. A null tuple is passed on as defaults, e.g.
        /// callback(0, null) for int and string.
        /// </summary>
        private IDisposable ListenInternal(object trackingTarget, bool includeLatest, Action<T1, T2> callback) => ListenInternal(trackingTarget, includeLatest, c => {
                if (c != null)
                {
                    callback(c.Item1, c.Item2);
                }
                else
                {
                    callback(default, default);
                }
            }
        );

        public IDisposable Listen(object trackingTarget, Action<T1, T2> callback) => ListenInternal(trackingTarget, false, callback);

        public IDisposable ListenIncludeLatest(object trackingTarget, Action<T1, T2> callback) => ListenInternal(trackingTarget, true, callback);

        /// <summary>
        /// Both values are packed into one Tuple so they travel as a single bus message of type
        /// Tuple&lt;T1, T2&gt;.
        /// </summary>
        public void Send(T1 value1, T2 value2) => Send(new Tuple<T1, T2>(value1, value2));
    }

    public sealed class MessageBusStateMessage<T1, T2, T3> : MessageBusStateMessage<Tuple<T1, T2, T3>>, IStateMessage<T1, T2, T3>
    {
        public MessageBusStateMessage(IMessageBus bus, string contract = null) : base(bus, contract)
        {
        }

        /// <summary>
        /// Same adaptation for three values; a null tuple gives three default arguments.
        /// </summary>
        private IDisposable ListenInternal(object trackingTarget, bool includeLatest, Action<T1, T2, T3> callback) => ListenInternal(trackingTarget, includeLatest, c => {
                if (c != null)
                {
                    callback(c.Item1, c.Item2, c.Item3);
                }
                else
                {
                    callback(default, default, default);
                }
            }
        );

        public IDisposable Listen(object trackingTarget, Action<T1, T2, T3> callback) => ListenInternal(trackingTarget, false, callback);

        public IDisposable ListenIncludeLatest(object trackingTarget, Action<T1, T2, T3> callback) => ListenInternal(trackingTarget, true, callback);

        public void Send(T1 value1, T2 value2, T3 value3)
        {
            Send(new Tuple<T1, T2, T3>(value1, value2, value3));
        }
    }

    public static class ObsoleteMessageSupportExtensions
    {
        [Obsolete("use GetCurrentOrDefault()")]
        public static T GetLatestOrDefault<T>(this IStateMessage<T> msg) => msg.GetCurrentOrDefault();

        [Obsolete("use GetCurrentOrDefaultAsync()")]
        public static Task<T> GetLatestOrDefaultAsync<T>(this IStateMessage<T> msg) => msg.GetCurrentOrDefaultAsync();

        [Obsolete("use GetCurrentOrDefault()")]
        public static Tuple<T1, T2> GetLatestOrDefault<T1, T2>(this IStateMessage<T1, T2> msg) => msg.GetCurrentOrDefault();

        [Obsolete("use GetCurrentOrDefaultAsync()")]
        public static Task<Tuple<T1, T2>> GetLatestOrDefaultAsync<T1, T2>(this IStateMessage<T1, T2> msg) => msg.GetCurrentOrDefaultAsync();

        /// <summary>
        /// One static object is the tracking target for every obsolete call that omits one, so all
        /// those calls track the same object for the life of the process.
        /// </summary>
        private static readonly object _defaultTarget = new object();

        [Obsolete("Use AsObservable(object trackingTarget ... instead")]
        public static IObservable<object> AsObservable(this IStateMessage _this, bool includeLatest = true) => _this.AsObservable(_defaultTarget, includeLatest);

        [Obsolete("Use Listen(object trackingTarget ... instead")]
        public static IDisposable Listen(this IStateMessage _this, Action callback) => _this.Listen(_defaultTarget, callback);

        [Obsolete("Use AsObservable(object trackingTarget ... instead")]
        public static IObservable<TMessage> AsObservable<TMessage>(this IStateMessage<TMessage> _this, bool includeLatest = true) =>
            _this.AsObservable(_defaultTarget, includeLatest);

        [Obsolete("Use Listen(object trackingTarget ... instead")]
        public static IDisposable Listen<TMessage>(this IStateMessage<TMessage> _this, Action<TMessage> callback) => _this.Listen(_defaultTarget, callback);

        [Obsolete("Use ListenIncludeLatest(object trackingTarget ... instead")]
        public static IDisposable ListenIncludeLatest<TMessage>(this IStateMessage<TMessage> _this, Action<TMessage> callback) => _this.ListenIncludeLatest(_defaultTarget, callback);

        [Obsolete("Use Listen(object trackingTarget ... instead")]
        public static IDisposable Listen<T1, T2>(this IStateMessage<T1, T2> _this, Action<T1, T2> callback) => _this.Listen(_defaultTarget, callback);

        [Obsolete("Use ListenIncludeLatest(object trackingTarget ... instead")]
        public static IDisposable ListenIncludeLatest<T1, T2>(this IStateMessage<T1, T2> _this, Action<T1, T2> callback) => _this.ListenIncludeLatest(_defaultTarget, callback);

        [Obsolete("Use Listen(object trackingTarget ... instead")]
        public static IDisposable Listen<T1, T2, T3>(this IStateMessage<T1, T2, T3> _this, Action<T1, T2, T3> callback) => _this.Listen(_defaultTarget, callback);

        [Obsolete("Use ListenIncludeLatest(object trackingTarget ... instead")]
        public static IDisposable ListenIncludeLatest<T1, T2, T3>(this IStateMessage<T1, T2, T3> _this, Action<T1, T2, T3> callback) => _this.ListenIncludeLatest(_defaultTarget, callback);
    }
}
