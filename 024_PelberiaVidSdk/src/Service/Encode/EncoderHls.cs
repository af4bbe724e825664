/*
 * Runs the embedded "vid-sdk" executable for encoding, DVR runs, DVR checks, verification, device
 * listing, version and metrics queries, and turns its output into .NET events. Each public command
 * builds its arguments (from Options or a fixed string), awaits ProcessStart, calls ProcessKill
 * and then reads ProcessResult. Start, StartDVR, CheckDVR, Verify, Stop and Kill turn exceptions
 * into error Results, while Devices, Version and Metrics throw. While the process runs,
 * RegisterHandlers routes messages by protobuf type name to parse-and-raise methods, and
 * HandleLine wraps a raw line and its pipe as a Traced event. Progress events stamp a shared
 * timestamp that FinalizeTimeout measures a 30-second window from.
 */
namespace Pelberia.Vid.Sdk.Service.Encode {
    #region using

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using System.Threading.Tasks;

    using Model.Common;
    using Model.Encode;

    using Newtonsoft.Json;

    using Service.Common;

    using Util;



    using Error = Model.Common.Error;

    #endregion

    public class EncoderHls : EmbeddedExecutableInvoker, IEncoder {
        public event EventCompletedHandler Completed;
        public event EventGotResultHandler GotResult;
        public event EventStartedHandler Started;
        public event EventProgressedHandler Progressed;
        public event EventTracedHandler Traced;
        public event EventErroredHandler Errored;
        public event EventPreviewCreatedHandler PreviewCreated;
        public event EventVmp4InfoEmittedHandler Vmp4InfoEmitted;
        public event EventFileCreatedHandler FileCreated;
        public event EventFileModifiedHandler FileModified;

        protected override string ExecutableName() { return "vid-sdk"; }

        public Options Options { get; set; } = new Options();

        /// <summary>
        /// Exposes the LastProgress long as a DateTime. Storing ToBinary values in a long lets
        /// Interlocked make each read and write atomic, so threads never see a torn value. Before
        /// any progress the long is 0, which reads back as DateTime.MinValue.
        /// </summary>
        private DateTime LastProgressTime {
            get { return DateTime.FromBinary(Interlocked.Read(ref LastProgress)); }
            set { Interlocked.Exchange(ref LastProgress, value.ToBinary()); }
        }

        /// <summary>
        /// Resets the progress clock before finalizing, so FinalizeTimeout starts from a full
        /// 30-second window rather than one shortened by a long quiet spell.
        /// </summary>
        protected override Task ProcessFinalize(int finalize, int timeoutMillis) {
            LastProgressTime = DateTime.UtcNow;

            return base.ProcessFinalize(finalize, timeoutMillis);
        }

        /// <summary>
        /// Milliseconds left until 30 seconds after the last progress, truncated to whole seconds
        /// plus one, or 0 once that window has passed or if no progress was ever seen. Example:
        /// progress exactly 10 seconds ago gives (int)20 + 1 = 21, so 21000. Right after
        /// ProcessFinalize the span is just under 30, which gives 30000.
        /// </summary>
        protected override int FinalizeTimeout {
            get {
                var lastProgressTime = LastProgressTime;
                if (lastProgressTime < DateTime.UtcNow.AddSeconds(-30))
                    return 0;

                return 1000 * ((int) (lastProgressTime.AddSeconds(30) - DateTime.UtcNow).TotalSeconds + 1);
            }
        }

        protected override ProcessPriorityClass? PriorityClass => ProcessPriorityClass.AboveNormal;

        /// <summary>
        /// Options.Timeout in milliseconds when positive, otherwise 360 minutes (21,600,000), plus
        /// a fixed two-minute margin. For example, Options.Timeout 60000 gives 180000.
        /// </summary>
        protected override int Timeout => (Options.Timeout > 0 ? Options.Timeout : 360 * 60 * 1000) + 2 * 60 * 1000;

        /// <summary>
        /// Cache for Version(); null or empty means it has not been fetched yet.
        /// </summary>
        private string _version;

        #region Construction

        /// <summary>
        /// Filled by the DeviceList handler in RegisterHandlers during a run, and read by
        /// Devices().
        /// </summary>
        private DeviceList DeviceList;
        /// <summary>
        /// UTC time of the last progress, stored as DateTime.ToBinary and accessed only through
        /// LastProgressTime.
        /// </summary>
        private long LastProgress;

        public EncoderHls(bool trace = false, string overrideEmbeddedExecutable = null) : base(trace, overrideEmbeddedExecutable) {
            // Every Progressed event, whether it came from a Stats or an EventProgressed message,
            // refreshes the clock that FinalizeTimeout measures from.
            Progressed += (s, x) => { LastProgressTime = DateTime.UtcNow; };
        }

        #endregion

        #region API

        /// <summary>
        /// Awaits the encode command from Options, kills any leftover process, raises Completed and
        /// returns the process result. Any exception becomes an error Result instead of
        /// propagating.
        /// </summary>
        public virtual async Task<Result> Start() {
            try {
                await ProcessStart(Options.ToEncodeCommand(), Options.WorkingDirectory);
                ProcessKill();

                OnCompleted();
                return ProcessResult();
            } catch (Exception e) {
                return e.ToError().ToResult();
            }
        }

        public virtual async Task Pause() => await ProcessPause();

        public virtual async Task Resume() => await ProcessResume();

        /// <summary>
        /// Same flow as Start, but the command is built from title, fallback URL and reorder queue
        /// size. Int32.MaxValue is passed as ProcessStart's third argument, which the other
        /// commands leave out.
        /// </summary>
        public virtual async Task<Result> StartDVR(string title, string fallbackInputUrl, int packetReorderQueueSize = 0) {
            try {
                await ProcessStart(
                    Options.ToDVRCommand(title, fallbackInputUrl, packetReorderQueueSize),
                    Options.WorkingDirectory,
                    Int32.MaxValue);
                ProcessKill();

                OnCompleted();
                return ProcessResult();
            } catch (Exception e) {
                return e.ToError().ToResult();
            }
        }

        public virtual async Task<Result> CheckDVR(int numFramesToCheck = 1000) {
            try {
                await ProcessStart(Options.ToDVRCheckCommand(numFramesToCheck), Options.WorkingDirectory);
                ProcessKill();

                OnCompleted();
                return ProcessResult();
            } catch (Exception e) {
                return e.ToError().ToResult();
            }
        }

        public virtual async Task<Result> Verify() {
            try {
                await ProcessStart(Options.ToVerifyCommand(), Options.WorkingDirectory);
                ProcessKill();

                OnCompleted();
                return ProcessResult();
            } catch (Exception e) {
                return e.ToError().ToResult();
            }
        }

        /// <summary>
        /// Unlike the Result-returning commands, this one throws. It returns the list parsed from a
        /// DeviceList message; failing that it throws the process error's message, and otherwise a
        /// generic failure.
        /// </summary>
        public virtual async Task<DeviceList> Devices() {
            await ProcessStart("--device list", Options.WorkingDirectory);
            ProcessKill();

            if (DeviceList != null)
                return DeviceList;

            var error = ProcessResult().Error;
            if (error != null)
                throw new Exception(error.Message);

            throw new Exception("Failed to get Device List");
        }

        /// <summary>
        /// Requests finalize mode 1 with up to 300000 ms (five minutes), then kills whatever
        /// remains. Completed is not raised here.
        /// </summary>
        public virtual async Task<Result> Stop() {
            try {
                await ProcessFinalize(1, 300000);
                ProcessKill();

                return ProcessResult();
            } catch (Exception e) {
                return e.ToError().ToResult();
            }
        }

        /// <summary>
        /// Finalize mode 2 with only 20000 ms before the kill, which makes it the shorter
        /// counterpart of Stop.
        /// </summary>
        public virtual async Task<Result> Kill() {
            try {
                await ProcessFinalize(2, 20000);
                ProcessKill();

                return ProcessResult();
            } catch (Exception e) {
                return e.ToError().ToResult();
            }
        }

        /// <summary>
        /// Only the first successful call runs the process; later calls return the cached string.
        /// </summary>
        public virtual async Task<string> Version() {
            if (!String.IsNullOrEmpty(_version))
                return _version;

            // Every traced line overwrites _version, including raw lines wrapped by HandleLine, so
            // the result is the last line traced during the run.
            EventTracedHandler handler = (o, k) => { _version = k.Trace.Line; };
            Traced += handler;

            try {
                await ProcessStart("/c --version", Options.WorkingDirectory);
                ProcessKill();
            } finally {
                // Unsubscribed in finally so that later runs never overwrite the cached version,
                // even if ProcessStart throws.
                Traced -= handler;
            }

            if (String.IsNullOrEmpty(_version))
                throw new Exception("Failed to get version");

            return _version;
        }

        public async Task<Metrics> Metrics() {
            Metrics result = null;

            EventTracedHandler handler = (o, k) => {
                // Only a line containing both CpuPercentMachine and MemGigabytesMachine is
                // deserialized as metrics JSON. A later matching line replaces an earlier one.
                if (k.Trace.Line.Contains("CpuPercentMachine") && k.Trace.Line.Contains("MemGigabytesMachine"))
                    result = JsonConvert.DeserializeObject<Metrics>(k.Trace.Line);
            };
            Traced += handler;

            try {
                await ProcessStart("/c --metrics", Options.WorkingDirectory);
                ProcessKill();
            } finally {
                Traced -= handler;
            }

            if (result == null)
                throw new Exception("Failed to get metrics");

            return result;
        }

        #endregion

        #region Encoder process

        /// <summary>
        /// Keys are protobuf full type names, and each action parses the JSON payload and raises
        /// the matching event. Bare messages such as Stats, Result, Error, Preview and Vmp4Info are
        /// converted with ToEvent, so they reach the same On* methods as their Event* forms.
        /// </summary>
        protected override void RegisterHandlers(Dictionary<string, Action<string>> map) {
            map[EventStarted.Descriptor.FullName] = x => OnStarted(EventStarted.Parser.ParseJson(x));
            map[Stats.Descriptor.FullName] = x => OnProgressed(Stats.Parser.ParseJson(x).ToEvent());
            map[EventProgressed.Descriptor.FullName] = x => OnProgressed(EventProgressed.Parser.ParseJson(x));
            map[EventTraced.Descriptor.FullName] = x => OnTraced(EventTraced.Parser.ParseJson(x));
            map[Result.Descriptor.FullName] = x => OnResult(Result.Parser.ParseJson(x).ToEvent());
            map[Error.Descriptor.FullName] = x => OnErrored(Error.Parser.ParseJson(x).ToEvent());
            map[EventErrored.Descriptor.FullName] = x => OnErrored(EventErrored.Parser.ParseJson(x));
            map[Preview.Descriptor.FullName] = x => OnPreviewCreated(Preview.Parser.ParseJson(x).ToEvent());
            map[EventPreviewCreated.Descriptor.FullName] = x => OnPreviewCreated(EventPreviewCreated.Parser.ParseJson(x));
            // Stored rather than raised; Devices() reads it after the run.
            map[DeviceList.Descriptor.FullName] = x => DeviceList = DeviceList.Parser.ParseJson(x);
            map[Model.Vmp4.Vmp4Info.Descriptor.FullName] = x => OnVmp4Info(Vmp4.Extensions.ToEvent(Model.Vmp4.Vmp4Info.Parser.ParseJson(x)));
            map[Model.Vmp4.EventVmp4Info.Descriptor.FullName] = x => OnVmp4Info(Model.Vmp4.EventVmp4Info.Parser.ParseJson(x));
            map[EventFileCreated.Descriptor.FullName] = x => OnFileCreated(EventFileCreated.Parser.ParseJson(x));
            map[EventFileModified.Descriptor.FullName] = x => OnFileModified(EventFileModified.Parser.ParseJson(x));
        }

        protected override void HandleLine(string line, Model.System.StdPipe pipe) =>
            OnTraced(new EventTraced {
                Trace = new Model.System.Trace {
                    Line = line,
                    StdPipe = pipe
                }
            });

        protected override void HandleException(Exception error) => OnErrored(error.ToEvent());

        #endregion

        #region Trigger events

        /// <summary>
        /// Reads ProcessResult at the moment it is raised, which in each command is after
        /// ProcessKill.
        /// </summary>
        protected virtual void OnCompleted() => Completed?.Invoke(this, ProcessResult().ToEvent());

        protected virtual void OnResult(EventCompleted e) => GotResult?.Invoke(this, e);

        protected virtual void OnStarted(EventStarted e) => Started?.Invoke(this, e);

        protected virtual void OnProgressed(EventProgressed e) => Progressed?.Invoke(this, e);

        protected virtual void OnTraced(EventTraced e) => Traced?.Invoke(this, e);

        /// <summary>
        /// Converts the exception and records its Error on EmbeddedExecutableResult before the
        /// overload raises Errored. A later error replaces an earlier one.
        /// </summary>
        protected virtual void OnErrored(Exception e) {
            var ee = e.ToEvent();
            EmbeddedExecutableResult.Error = ee.Error;
            OnErrored(ee);
        }

        protected virtual void OnErrored(EventErrored e) {
            EmbeddedExecutableResult.Error = e.Error;
            Errored?.Invoke(this, e);
        }

        protected virtual void OnPreviewCreated(EventPreviewCreated e) => PreviewCreated?.Invoke(this, e);

        protected virtual void OnVmp4Info(Model.Vmp4.EventVmp4Info e) => Vmp4InfoEmitted?.Invoke(this, e);

        protected virtual void OnFileCreated(EventFileCreated e) => FileCreated?.Invoke(this, e);

        protected virtual void OnFileModified(EventFileModified e) => FileModified?.Invoke(this, e);

        #endregion
    }
}
