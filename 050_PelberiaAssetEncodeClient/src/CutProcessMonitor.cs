/*
 * Adapts a cutter to the common ProcessMonitor contract. The constructor subscribes to four cutter
 * events, and the handlers turn them into the base class's LineReceived and Exited notifications
 * while recording the path of the created output file. StartProcess, Stop and Kill set the monitor
 * state first and then hand back the cutter's result task. Dispose detaches the same four
 * handlers, so a disposed monitor forwards nothing further.
 */
using Pelberia.Vid.Sdk.Model.Cut;
using Pelberia.Vid.Sdk.Model.Common;
using Pelberia.Vid.Sdk.Service.Cut;
using System;
using System.Threading.Tasks;

namespace Pelberia.Asset.EncodeClient
{
    public class CutProcessMonitor : ProcessMonitor
    {
        private readonly ICutter _cutter;

        public CutProcessMonitor(ICutter cutter)
        {
            _cutter = cutter ?? throw new ArgumentNullException(nameof(cutter));

            // Subscriptions are made per monitor, so two monitors built on one cutter would each
            // forward every event.
            _cutter.Completed += HandleCompleted;
            _cutter.Traced += HandleTraced;
            _cutter.Errored += HandleErrored;
            _cutter.FileCreated += HandleFileCreated;
        }

        /// <summary>
        /// Null until the cutter raises FileCreated; a later FileCreated overwrites it, so it holds
        /// the most recent path.
        /// </summary>
        public string OutputFileName { get; private set; }

        public override Task<Result> StartProcess()
        {
            try
            {
                // State becomes Encoding before Start is called and stays Encoding if Start
                // throws; only exceptions thrown synchronously are wrapped, while a faulted
                // returned task is passed through as-is.
                State = EncodingState.Encoding;
                return _cutter.Start();
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException("Failed to start cutting process.", exception);
            }
        }

        public override Task<Result> Kill()
        {
            State = EncodingState.Stopped;

            return _cutter.Kill();
        }

        public override Task<Result> Stop()
        {
            State = EncodingState.Stopped;

            return _cutter.Stop();
        }

        private void HandleErrored(object sender, EventErrored e)
        {
            OnExited(this, new ExitedEventArgs(e.Error));
        }

        private void HandleTraced(object sender, EventTraced e)
        {
            OnLineReceived(this, new LineReceivedEventArgs(e.Trace.Line));
        }

        private void HandleCompleted(object sender, EventCompleted e)
        {
            // Success needs a non-null result that reports success and carries no error; a null
            // result counts as failure.
            OnExited(this, new ExitedEventArgs(e.Result != null && e.Result.HasSuccess && e.Result.Error == null));
        }
        private void HandleFileCreated(object sender, EventFileCreated e)
        {
            OutputFileName = e.File.PathAbsolute;
        }

        public override void Dispose()
        {
            _cutter.Completed -= HandleCompleted;
            _cutter.Traced -= HandleTraced;
            _cutter.Errored -= HandleErrored;
            _cutter.FileCreated -= HandleFileCreated;
        }
    }
}
