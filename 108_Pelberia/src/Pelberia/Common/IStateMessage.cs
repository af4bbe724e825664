using System;
using System.Threading.Tasks;

namespace Pelberia.Common
{
	/// <summary>
	/// A state message without a payload, for signals where only the occurrence matters.
	/// </summary>
	public interface IStateMessage
	{
        /// <summary>
        /// Immediately sends the message even if no observer is present.
        /// </summary>
		void Send();
        
        /// <summary>
        /// Tracks a message until the tracking target is no longer alive.
        /// After then IStateMessage sends a message with the value <see langword="null"/>.
        /// </summary>
        IObservable<object> AsObservable(object trackingTarget, bool includeLatest = true);

        /// <summary>
        /// Disposing the handle stops the callback. Tracking also ends when the tracking target is
        /// no longer alive.
        /// </summary>
        IDisposable Listen(object trackingTarget, Action callback);
	}

	/// <summary>
	/// Allows to keep state of one value.
	/// There are scenario which operate with sequences of changes of some value and
	/// there are scenario which needs to determine current value.
	/// </summary>
	public interface IStateMessage<TMessage>
	{
		void Send(TMessage message);

		/// <summary>
		/// Tracks a message until the tracking target is no longer alive.
		/// After then IStateMessage sends a message with the type's default value i.e. 
        /// <see langword="null"/> for reference types.
		/// </summary>
		IObservable<TMessage> AsObservable(object trackingTarget, bool includeLatest = true);

		/// <summary>
		/// Returns the last value sent, or the type's default when nothing was sent.
		/// </summary>
		TMessage GetCurrentOrDefault();

		Task<TMessage> GetCurrentOrDefaultAsync();
		/// <summary>
		/// Listen receives later sends only. ListenIncludeLatest also receives the current value
		/// first.
		/// </summary>
		IDisposable Listen(object trackingTarget, Action<TMessage> callback);
		IDisposable ListenIncludeLatest(object trackingTarget, Action<TMessage> callback);
	}

    /// <summary>
    /// Allows to keep state of two values.
    /// There are scenario which operate with sequences of changes of some values and
    /// there are scenario which needs to determine current values.
    /// </summary>
    public interface IStateMessage<T1, T2> : IStateMessage<Tuple<T1, T2>>
    {
        void Send(T1 value1, T2 value2);

        /// <summary>
        /// These declarations hide the inherited tuple members with the same signatures.
        /// </summary>
        new IObservable<Tuple<T1, T2>> AsObservable(object trackingTarget, bool includeLatest = true);

        new Tuple<T1, T2> GetCurrentOrDefault();

        new Task<Tuple<T1, T2>> GetCurrentOrDefaultAsync();
        IDisposable Listen(object trackingTarget, Action<T1, T2> callback);
        IDisposable ListenIncludeLatest(object trackingTarget, Action<T1, T2> callback);
    }

    /// <summary>
    /// Allows to keep state of three values.
    /// There are scenario which operate with sequences of changes of some values and
    /// there are scenario which needs to determine current values.
    /// </summary>
    public interface IStateMessage<T1, T2, T3>
    {
        void Send(T1 value1, T2 value2, T3 value);

        IDisposable Listen(object trackingTarget, Action<T1, T2, T3> callback);
        IDisposable ListenIncludeLatest(object trackingTarget, Action<T1, T2, T3> callback);

        Tuple<T1, T2, T3> GetCurrentOrDefault();
    }
}
