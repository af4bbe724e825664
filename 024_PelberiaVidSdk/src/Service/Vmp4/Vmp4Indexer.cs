/*
 * Runs the embedded "vid-vmp4" executable to read info for a primary m3u8 path, build an index, or
 * reindex to a single file, and raises .NET events from its output. Each command awaits
 * ProcessStart, calls ProcessKill and reads ProcessResult. Start and StartReindexToSingleFile turn
 * exceptions into error Results, while Info throws. Output messages are routed by protobuf type
 * name to parse-and-raise methods, and OnVmp4Info stores the latest info in a field that Info
 * returns.
 */
namespace Pelberia.Vid.Sdk.Service.Vmp4 {
    #region using

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using System.Threading.Tasks;

    using Model.Common;
    using Model.Vmp4;

    using Service.Common;

    using Util;



    #endregion

    public class Vmp4Indexer : EmbeddedExecutableInvoker, IVmp4Indexer {
        public event EventCompletedHandler Completed;
        public event EventTracedHandler Traced;
        public event EventErroredHandler Errored;
        public event EventFileCreatedHandler FileCreated;
        public event EventVmp4InfoEmittedHandler Vmp4InfoEmitted;

        protected override string ExecutableName() { return "vid-vmp4"; }

        public Options Options { get; set; } = new Options();
        /// <summary>
        /// Latest info from the process; cleared at the start of Info and set by OnVmp4Info.
        /// </summary>
        private Vmp4Info Vmp4Info;

        #region Construction

        public Vmp4Indexer(bool trace = false, string overrideEmbeddedExecutable = null) : base(trace, overrideEmbeddedExecutable) { }

        #endregion

        #region API

        /// <summary>
        /// Returns null when the run ends with no error and no info emitted.
        /// </summary>
        public virtual async Task<Vmp4Info> Info(string primaryM3u8Path) {
            Vmp4Info = null;
            // Embedded double quotes are backslash-escaped inside the quoted argument, so a"b
            // becomes --input "a\"b". A null path yields an empty quoted argument, because the
            // null from ?. concatenates as empty.
            await ProcessStart("--info --input \"" + primaryM3u8Path?.Replace("\"", "\\\"") + "\"");
            ProcessKill();

            var error = ProcessResult().Error;
            if (error != null)
                throw new Exception(error.Message);

            return Vmp4Info;
        }

        /// <summary>
        /// Awaits the index command from Options, kills any leftover process, raises Completed and
        /// returns the result, or an error Result on exception.
        /// </summary>
        public virtual async Task<Result> Start() {
            try {
                await ProcessStart(Options.ToIndexCommand());
                ProcessKill();

                OnCompleted();
                return ProcessResult();
            } catch (Exception e) {
                return e.ToError().ToResult();
            }
        }

        public virtual async Task<Result> StartReindexToSingleFile() {
            try {
                await ProcessStart(Options.ToReindexCommand());
                ProcessKill();

                OnCompleted();
                return ProcessResult();
            } catch (Exception e) {
                return e.ToError().ToResult();
            }
        }

        /// <summary>
        /// Finalize mode 1 with up to 10000 ms, then kill; Kill below uses mode 2 with 2000 ms.
        /// </summary>
        public virtual async Task<Result> Stop() {
            try {
                await ProcessFinalize(1, 10000);
                ProcessKill();

                return ProcessResult();
            } catch (Exception e) {
                return e.ToError().ToResult();
            }
        }

        public virtual async Task<Result> Kill() {
            try {
                await ProcessFinalize(2, 2000);
                ProcessKill();

                return ProcessResult();
            } catch (Exception e) {
                return e.ToError().ToResult();
            }
        }

        #endregion

        #region DCM process

        protected override ProcessPriorityClass? PriorityClass => null;

        /// <summary>
        /// Fixed 360 minutes (21,600,000 ms); Options is not consulted.
        /// </summary>
        protected override int Timeout => 360 * 60 * 1000;

        /// <summary>
        /// Always 0; there is no progress-based window here.
        /// </summary>
        protected override int FinalizeTimeout => 0;

        protected override void RegisterHandlers(Dictionary<string, Action<string>> map) {
            map[EventFileCreated.Descriptor.FullName] = x => OnFileCreated(EventFileCreated.Parser.ParseJson(x));
            map[EventTraced.Descriptor.FullName] = x => OnTraced(EventTraced.Parser.ParseJson(x));
            _handlerTable[Error.Descriptor.FullName] = x => OnErrored(Error.Parser.ParseJson(x).ToEvent());
            _handlerTable[EventErrored.Descriptor.FullName] = x => OnErrored(EventErrored.Parser.ParseJson(x));
            // Bare Vmp4Info is wrapped with ToEvent, so both forms go through OnVmp4Info and
            // update the stored info.
            map[Vmp4Info.Descriptor.FullName] = x => OnVmp4Info(Vmp4Info.Parser.ParseJson(x).ToEvent());
            map[EventVmp4Info.Descriptor.FullName] = x => OnVmp4Info(EventVmp4Info.Parser.ParseJson(x));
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

        protected virtual void OnCompleted() => Completed?.Invoke(this, ProcessResult().ToEvent());

        protected virtual void OnFileCreated(EventFileCreated e) => FileCreated?.Invoke(this, e);

        protected virtual void OnTraced(EventTraced e) => Traced?.Invoke(this, e);

        protected virtual void OnErrored(Exception e) {
            var ee = e.ToEvent();
            EmbeddedExecutableResult.Error = ee.Error;
            OnErrored(ee);
        }

        protected virtual void OnErrored(EventErrored e) {
            EmbeddedExecutableResult.Error = e.Error;
            Errored?.Invoke(this, e);
        }

        /// <summary>
        /// Stores the info before raising the event, so Info() sees it even when nothing is
        /// subscribed.
        /// </summary>
        protected virtual void OnVmp4Info(EventVmp4Info e) {
            Vmp4Info = e.Info;
            Vmp4InfoEmitted?.Invoke(this, e);
        }

        #endregion
    }
}
