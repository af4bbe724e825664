/*
 * Runs several encoders as a single IEncoder and keeps whichever gets going first. Every inner
 * encoder is subscribed to the same handlers, and the first one to report progress or a preview
 * causes all others to be unsubscribed, removed from InnerEncoders, stopped and killed. Completed
 * and Errored are forwarded only once the set is empty, so subscribers hear from the last encoder
 * to leave. Start, Stop and Kill fan out to all current encoders and resolve to the first
 * successful result, while queries ask a single encoder. Trace lines carry the encoder's number so
 * interleaved output can be told apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Vid.Sdk.Model.Common;
using Pelberia.Vid.Sdk.Model.Encode;
using Pelberia.Vid.Sdk.Model.System;
using Pelberia.Vid.Sdk.Service.Encode;

namespace Pelberia.Asset.EncodeClient
{
    public class EncoderMultiplex : IEncoder
    {
        /// <summary>
        /// Shrinks as encoders exit; an encoder passed twice is kept once, since the set drops
        /// duplicates before numbering.
        /// </summary>
        public HashSet<IEncoder> InnerEncoders { get; }

        /// <summary>
        /// Numbers start at 1 and follow the set's enumeration order at construction; entries are
        /// never removed, so exited encoders keep their number in trace prefixes.
        /// </summary>
        private Dictionary<IEncoder, int> _encoderNumbering = new Dictionary<IEncoder, int>();

        /// <summary>
        /// The forwarding lambdas are stored in fields so that ExitEncoder can unsubscribe the very
        /// same delegate instances.
        /// </summary>
        private readonly EventStartedHandler _onStarted;
        private readonly EventFileCreatedHandler _onFileCreated;
        private readonly EventFileModifiedHandler _onFileModified;

        public EncoderMultiplex(IEnumerable<IEncoder> encoders)
        {
            _onStarted = (sender, e) => Started?.Invoke(sender, e);
            _onFileCreated = (sender, e) => FileCreated?.Invoke(sender, e);
            _onFileModified = (sender, e) => FileModified?.Invoke(sender, e);

            InnerEncoders = new HashSet<IEncoder>(encoders);

            if (InnerEncoders.Count == 0)
            {
                throw new ArgumentException("At least one encoder needs to be provided", nameof(encoders));
            }

            foreach (var encoder in InnerEncoders)
            {
                _encoderNumbering.Add(encoder, _encoderNumbering.Count + 1);

                encoder.Completed += OnCompleted;
                encoder.Progressed += OnProgressed;
                encoder.Traced += OnTraced;
                encoder.Errored += OnErrored;
                encoder.PreviewCreated += OnPreviewCreated;
                encoder.Started += _onStarted;
                encoder.FileCreated += _onFileCreated;
                encoder.FileModified += _onFileModified;
            }
        }

        #region Encoder Delegates

        private void OnPreviewCreated(object sender, EventPreviewCreated e)
        {
            // The encoder that produces a preview is treated as the winner, and every other
            // encoder is shut down before the preview is forwarded.
            ExitOtherEncoders(sender as IEncoder);

            PreviewCreated?.Invoke(sender, e);
        }

        private void ExitOtherEncoders(IEncoder encoder)
        {
            foreach (var runningEncoder in InnerEncoders.Where(otherEncoder => otherEncoder != encoder).ToArray())
            {
                ExitEncoder(runningEncoder);
            }
        }

        private void OnErrored(object sender, EventErrored e)
        {
            ExitEncoder(sender as IEncoder);

            // Errors are swallowed while other encoders remain; only the error of the last
            // remaining encoder reaches subscribers.
            if (!InnerEncoders.Any())
            {
                Errored?.Invoke(sender, e);
            }
        }

        private void ExitEncoder(IEncoder encoder)
        {
            // Handlers are detached and the encoder removed before Stop and Kill run, so events it
            // raises while shutting down are not forwarded.
            encoder.Completed -= OnCompleted;
            encoder.Progressed -= OnProgressed;
            encoder.Traced -= OnTraced;
            encoder.Errored -= OnErrored;
            encoder.PreviewCreated -= OnPreviewCreated;
            encoder.Started -= _onStarted;
            encoder.FileCreated -= _onFileCreated;
            encoder.FileModified -= _onFileModified;

            InnerEncoders.Remove(encoder);

            try
            {
                // The returned tasks are not awaited; only exceptions thrown synchronously reach
                // the catch, which turns them into trace lines.
                encoder.Stop();
                encoder.Kill();
            }
            catch (Exception exception)
            {
                Trace(encoder, $"Encoder exit failed: {exception}");
            }

            Trace(encoder, "Encoder exited: " + encoder.Options?.Input);
        }

        private void OnTraced(object sender, EventTraced e)
        {
            var eventTraced = new EventTraced(e);

            if (sender is IEncoder encoder && eventTraced != null)
            {
                if (eventTraced.Trace?.Line != null)
                {
                    // An unknown sender leaves number at its default of 0, giving a "[#0] "
                    // prefix.
                    _encoderNumbering.TryGetValue(encoder, out var number);
                    // For example, encoder 2's line "frame=10" becomes "[#2] frame=10".
                    eventTraced.Trace.Line = $"[#{number}] {eventTraced.Trace.Line}";
                }
            }

            Traced?.Invoke(sender, eventTraced);
        }

        private void OnProgressed(object sender, EventProgressed e)
        {
            // The first encoder to report progress wins; its later progress events find no other
            // encoders left to exit.
            ExitOtherEncoders(sender as IEncoder);

            Progressed?.Invoke(sender, e);
        }

        private void OnCompleted(object sender, EventCompleted e)
        {
            ExitEncoder(sender as IEncoder);

            if (!InnerEncoders.Any())
            {
                // The forwarded event is the last encoder's completion, whatever earlier encoders
                // reported.
                Completed?.Invoke(sender, e);
            }
        }

        #endregion

        #region Encoder Methods

        public Task<DeviceList> Devices()
        {
            // Asks whichever encoder the set enumerates first; First throws once every encoder has
            // exited.
            return InnerEncoders.ToArray().First().Devices();
        }

        public Task<Result> Verify()
        {
            return InnerEncoders.ToArray().First().Verify();
        }

        public Task<Metrics> Metrics()
        {
            return InnerEncoders.ToArray().First().Metrics();
        }

        public Task<string> Version()
        {
            return InnerEncoders.ToArray().First().Version();
        }

        public Task<Result> Start()
        {
            // Select is lazy, so the encoders are actually started when GetFirstGoodResult
            // materializes the sequence with ToList.
            var tasks = InnerEncoders.ToArray().Select(encoder => encoder.Start());
            return GetFirstGoodResult(tasks);
        }

        public Task Pause()
        {
            // Completes only after the pause of every current encoder has finished.
            return Task.WhenAll(InnerEncoders.ToArray().Select(encoder => encoder.Pause()));
        }

        public Task Resume()
        {
            return Task.WhenAll(InnerEncoders.ToArray().Select(encoder => encoder.Resume()));
        }

        public Task<Result> StartDVR(string title, string fallbackInputUrl, int packetReorderQueueSize)
        {
            throw new NotSupportedException();
        }

        public Task<Result> CheckDVR(int numFramesToCheck)
        {
            throw new NotSupportedException();
        }

        public Task<Result> Stop()
        {
            var tasks = InnerEncoders.ToArray().Select(encoder => encoder.Stop());
            return GetFirstGoodResult(tasks);
        }

        public Task<Result> Kill()
        {
            var tasks = InnerEncoders.ToArray().Select(encoder => encoder.Kill());
            return GetFirstGoodResult(tasks);
        }

        #endregion

        #region Encoder Properties

        public Options Options
        {
            // Both accessors throw because no single options object applies to the group;
            // ExitEncoder reads Options from the inner encoders instead.
            get => throw new InvalidOperationException("Can't query items of multiplex object");
            set => throw new InvalidOperationException("Can't set items of multiplex object");
        }

        public event EventCompletedHandler Completed;
        public event EventStartedHandler Started;
        public event EventProgressedHandler Progressed;
        public event EventTracedHandler Traced;
        public event EventErroredHandler Errored;
        public event EventPreviewCreatedHandler PreviewCreated;
        public event EventFileCreatedHandler FileCreated;
        public event EventFileModifiedHandler FileModified;

        #endregion

        #region Helpers

        /// <summary>
        /// Awaits the tasks in completion order and returns the first successful result; if none
        /// succeeds, the result of the last one to finish is returned. With results fail, succeed,
        /// fail in completion order, the second is returned. An empty sequence yields null, and a
        /// faulted task rethrows at its await.
        /// </summary>
        private async Task<Result> GetFirstGoodResult(IEnumerable<Task<Result>> tasks)
        {
            var tasksList = tasks.ToList();

            while (tasksList.Any())
            {
                var task = await Task.WhenAny(tasksList);
                tasksList.Remove(task);

                var result = await task;
                if (result.Success || !tasksList.Any())
                {
                    return result;
                }
            }

            return null;
        }

        private void Trace(IEncoder encoder, string message)
        {
            // Synthetic messages go through OnTraced, so they get the same number prefix as real
            // encoder output.
            OnTraced(encoder, new EventTraced { Trace = new Trace { Line = message, StdPipe = StdPipe.Standard } });
        }

        #endregion
    }
}
