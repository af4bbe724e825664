/*
 * Adapts the manager's ILogger to an event: every call, at any level, passes the state's text to
 * MessageLogged, dropping level, event ID and exception; scopes are unsupported.
 */
using System;

namespace Pelberia.VideoExpress.Services
{
    using Microsoft.Extensions.Logging;
    using Pelberia.Vid.Vmp4Net.Client;
    public class LoggerWrapper : ILogger<Mp4DownloadManager>
    {
        public event Action<string> MessageLogged;
        public IDisposable BeginScope<TState>(TState state) => null;
        public bool IsEnabled(LogLevel logLevel) => true;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            MessageLogged?.Invoke(state.ToString());
        }
    }
}
