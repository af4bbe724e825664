/*
 * Wraps an encoder behind the ProcessMonitor contract and adds progress and preview notifications.
 * The constructor subscribes five handlers. Progress events are forwarded raw as StatsReceived and
 * are also reduced to a percentage with a remaining-time estimate. Trace, error, completion and
 * preview events become LineReceived, Exited and PreviewCreated. StartProcess, Stop and Kill
 * update State before delegating, whereas Pause and Resume pass straight through without touching
 * State, and Dispose removes all five handlers.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Vid.Sdk.Model.Common;
using Pelberia.Vid.Sdk.Model.Encode;
using Pelberia.Vid.Sdk.Service.Encode;

namespace Pelberia.Asset.EncodeClient
{
    public class EncodeProcessMonitor : ProcessMonitor
    {
        private readonly IEncoder _encoder;
        public event EventHandler<EncodeProgressEventArgs> ProgressChanged;
        public event EventHandler<PreviewCreatedEventArgs> PreviewCreated;

        public EncodeProcessMonitor(IEncoder encoder)
        {
            _encoder = encoder ?? throw new ArgumentNullException(nameof(encoder));

            _encoder.Progressed += HandleProgressed;
            _encoder.Completed += HandleCompleted;
            _encoder.Traced += HandleTraced;
            _encoder.Errored += HandleErrored;
            _encoder.PreviewCreated += HandlePreviewCreated;
        }

        public override Task<Result> StartProcess()
        {
            try
            {
                // State is set before Start, so it reads Encoding even if Start throws; the catch
                // wraps only synchronous exceptions.
                State = EncodingState.Encoding;
                return _encoder.Start();
            }
            catch (Exception exception)
            {
                throw new InvalidOperationException("Failed to start encoding process.", exception);
            }
        }

        public override Task<Result> Kill()
        {
            State = EncodingState.Stopped;

            return _encoder.Kill();
        }

        public override Task<Result> Stop()
        {
            State = EncodingState.Stopped;

            return _encoder.Stop();
        }

        public Task Pause() => _encoder.Pause();
        public Task Resume() => _encoder.Resume();

        private void HandleProgressed(object sender, EventProgressed e)
        {
            if (e.Stats != null)
            {
                OnStatsReceived(this, new StatsReceivedEventArgs(e.Stats));
            }

            // Only the first stats variant is read; missing stats, output or variants give 0
            // percent.
            var variant = e.Stats?.StatsOutput?.StatsVariants.FirstOrDefault();
            var percent = variant?.PercentComplete ?? 0;
            // Elapsed time runs from the base constructor's timestamp, not from StartProcess, so
            // any delay between the two counts as encoding time.
            var elapsed = DateTime.UtcNow - EncodeStartedAt;
            // Remaining time is extrapolated linearly: 60 s elapsed at 25 percent gives 60 × 75 /
            // 25 = 180 s. At 0 percent there is no rate to go on, so TimeSpan.MaxValue is
            // reported.
            var remaining = percent > 0 ? TimeSpan.FromMilliseconds(elapsed.TotalMilliseconds * (100 - percent) / percent) : TimeSpan.MaxValue;

            // The cast truncates, so 99.9 percent is reported as 99.
            OnProgressChanged(this, new EncodeProgressEventArgs((int) percent, remaining));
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
            OnExited(this, new ExitedEventArgs(e.Result != null && e.Result.HasSuccess && e.Result.Error == null));
        }

        private void HandlePreviewCreated(object sender, EventPreviewCreated e)
        {
            // Either URL is null when the preview or its video or audio part is absent.
            OnPreviewCreated(this, new PreviewCreatedEventArgs(e.Preview?.Video?.Url, e.Preview?.Audio?.Url));
        }

        protected virtual void OnProgressChanged(ProcessMonitor sender, EncodeProgressEventArgs args)
        {
            ProgressChanged?.Invoke(sender, args);
        }
        protected virtual void OnPreviewCreated(ProcessMonitor sender, PreviewCreatedEventArgs args)
        {
            PreviewCreated?.Invoke(sender, args);
        }

        public override void Dispose()
        {
            _encoder.Progressed -= HandleProgressed;
            _encoder.Completed -= HandleCompleted;
            _encoder.Traced -= HandleTraced;
            _encoder.Errored -= HandleErrored;
            _encoder.PreviewCreated -= HandlePreviewCreated;
        }
    }
}
