/*
 * Base for monitors that wrap an external process: it holds the EncodingState and the events that
 * subclasses raise through protected helpers. Setting State raises EncodingStateChanged only when
 * the value changes. Any exit, success or error, moves State to Completed before Exited is raised,
 * so Exited handlers already see the final state, even after Stop or Kill set it to Stopped.
 */
using Pelberia.Vid.Sdk.Model.Common;
using System;
using System.Threading.Tasks;

namespace Pelberia.Asset.EncodeClient
{
    public abstract class ProcessMonitor : IDisposable
    {
        private EncodingState _state;

        public event EventHandler<EncodingStateChangedEventArgs> EncodingStateChanged;
        public event EventHandler<LineReceivedEventArgs> LineReceived;
        public event EventHandler<ExitedEventArgs> Exited;
        public event EventHandler<StatsReceivedEventArgs> StatsReceived;

        public EncodingState State
        {
            get => _state;
            internal set
            {
                // Equal assignments are ignored; the constructor's NotStarted equals the enum
                // default, so construction raises no change event.
                if (_state == value) { return; }

                var oldState = _state;
                _state = value;

                EncodingStateChanged?.Invoke(this, new EncodingStateChangedEventArgs(oldState, value));
            }
        }

        /// <summary>
        /// Taken at construction and used by subclasses as the starting point for remaining-time
        /// estimates.
        /// </summary>
        protected readonly DateTime EncodeStartedAt;

        protected ProcessMonitor()
        {
            State = EncodingState.NotStarted;
            EncodeStartedAt = DateTime.UtcNow;
        }

        public abstract Task<Result> StartProcess();
        public abstract Task<Result> Stop();
        public abstract Task<Result> Kill();
        public abstract void Dispose();
        protected virtual void OnExited(ProcessMonitor sender, ExitedEventArgs args)
        {
            State = EncodingState.Completed;
            Exited?.Invoke(sender, args);
        }
        protected void OnLineReceived(ProcessMonitor sender, LineReceivedEventArgs args)
        {
            LineReceived?.Invoke(sender, args);
        }
        protected void OnStatsReceived(ProcessMonitor sender, StatsReceivedEventArgs args)
        {
            StatsReceived?.Invoke(sender, args);
        }
    }
}
