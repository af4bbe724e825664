/*
 * Turns the two-argument Action events of HtmlWebSocketTransport into observables of value tuples.
 * The Events extension wraps the transport. Each event property, once subscribed, attaches a
 * handler that packs the connection and the second argument into one tuple, because an observable
 * carries one item per notification.
 */
using Avalonia.Remote.Protocol;
using System.Reactive;
using System.Reactive.Linq;

namespace Avalonia.DesignerSupport.Remote.HtmlTransport
{
    /// <summary>
    /// Reactive events for HtmlWebSocketTransport
    /// </summary>
    public static class EventExtensions
    {
        public static RxHtmlWebSocketTransportEvents Events(this HtmlWebSocketTransport item) => new RxHtmlWebSocketTransportEvents(item);
    }

    /// <summary>
    /// Observable for HtmlWebSocketTransport events
    /// </summary>
    public class RxHtmlWebSocketTransportEvents
    {
        private readonly HtmlWebSocketTransport _data;

        public RxHtmlWebSocketTransportEvents(HtmlWebSocketTransport data) => _data = data;

        /// <summary>
        /// The connection travels with the exception, so subscribers can tell which client
        /// connection failed.
        /// </summary>
        public System.IObservable<(IAvaloniaRemoteTransportConnection, System.Exception)> OnException =>
            Observable.FromEvent<System.Action<IAvaloniaRemoteTransportConnection, System.Exception>, (IAvaloniaRemoteTransportConnection, System.Exception)>(
                eventHandler => (arg1, arg2) => eventHandler((arg1, arg2)),
                x => _data.OnException += x,
                x => _data.OnException -= x);

        /// <summary>
        /// The message payload is typed object, so subscribers must check its runtime type
        /// themselves.
        /// </summary>
        public System.IObservable<(IAvaloniaRemoteTransportConnection, object)> OnMessage =>
            System.Reactive.Linq.Observable.FromEvent<System.Action<IAvaloniaRemoteTransportConnection, object>, (IAvaloniaRemoteTransportConnection, object)>(
                eventHandler => (arg1, arg2) => eventHandler((arg1, arg2)),
                x => _data.OnMessage += x,
                x => _data.OnMessage -= x);
    }
}
