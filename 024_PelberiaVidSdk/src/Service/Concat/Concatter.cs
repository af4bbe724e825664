/*
 * Runs the embedded vid-sdk executable in concatenate mode and turns its output into .NET events.
 * The command line comes from Options through ToConcatCommand. Typed messages from the tool are
 * routed by the protobuf full names registered in RegisterHandlers, and lines handed to HandleLine
 * become Traced events. Both OnErrored overloads write the error into EmbeddedExecutableResult
 * before Errored is raised. Each public run method catches exceptions and returns them as a failed
 * Result instead of throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using Google.Protobuf;
using Newtonsoft.Json;
using Serilog;
using Pelberia.Vid.Sdk.Model.Common;
using Pelberia.Vid.Sdk.Model.Cut;
using Pelberia.Vid.Sdk.Model.System;
using Pelberia.Vid.Sdk.Service.Common;
using Pelberia.Vid.Sdk.Util;
using Error = Pelberia.Vid.Sdk.Model.Common.Error;
using ErrorType = Pelberia.Vid.Sdk.Model.Common.ErrorType;
using Trace = Pelberia.Vid.Sdk.Model.System.Trace;
using Stats = Pelberia.Vid.Sdk.Model.Encode.Stats;
using File = System.IO.File;

namespace Pelberia.Vid.Sdk.Service.Concat
{
    public class Concatter : EmbeddedExecutableInvoker, IConcat
    {
#pragma warning disable IDE0044 // Add readonly modifier
        public event EventCompletedHandler Completed;
        public event EventTracedHandler Traced;
        public event EventProgressedHandler Progressed;
        public event EventErroredHandler Errored;
        public event EventFileCreatedHandler FileCreated;
#pragma warning restore IDE0044 // Add readonly modifier

        /// <summary>
        /// These are the settings for the next run. The build overload of Start overwrites Input,
        /// Output, target size and VideoOnly on this object, and those values remain after the
        /// call.
        /// </summary>
        public Options Options { get; set; } = new Options();

        public Concatter(bool trace = false, string overrideEmbeddedExecutable = null) : base(trace, overrideEmbeddedExecutable)
        {
        }

        protected override string ExecutableName()
        {
            return "vid-sdk";
        }

        public virtual async Task<Result> Start()
        {
            try
            {
                // After the awaited run, ProcessKill is called before Completed is raised, and
                // ProcessResult() supplies both the event and the returned value.
                await ProcessStart(Options.ToConcatCommand(), Options.WorkingDirectory, -1);
                ProcessKill();
                OnCompleted();
                return ProcessResult();
            }
            catch (Exception e)
            {
                // Failures while starting or running become a failed Result of type Exception
                // rather than an exception thrown to the caller.
                return e.ToError(ErrorType.Exception).ToResult();
            }
        }

        public virtual async Task<Result> Start(SingleMp4Build mp4Build, string outputPath, int targetWidth, int targetHeight, bool videoOnly)
        {
            string fn = null;
            try
            {
                try
                {
                    // This creates a file that is deleted once the run ends.
                    fn = Path.GetTempFileName();
                    File.WriteAllText(fn, JsonConvert.SerializeObject(mp4Build));
                    Options.Input = fn;
                }
                catch (Exception)
                {
                    // If the temp file cannot be created or written, the JSON text itself is
                    // passed as the input argument instead of a path.
                    Options.Input = JsonConvert.SerializeObject(mp4Build);
                }
                Options.Output = outputPath;
                Options.TargetWidth = targetWidth;
                Options.TargetHeight = targetHeight;
                Options.VideoOnly = videoOnly;

                await ProcessStart(Options.ToConcatCommand(), Options.WorkingDirectory, -1);
                ProcessKill();
                OnCompleted();
                return ProcessResult();
            }
            catch (Exception e)
            {
                return e.ToError(ErrorType.Exception).ToResult();
            }
            finally
            {
                // fn is set as soon as GetTempFileName succeeds, so a file whose write failed is
                // still removed. Delete errors are swallowed so they cannot replace the run's
                // result.
                if (fn != null)
                {
                    try { File.Delete(fn); } catch (Exception) { }
                }
            }
        }

        public virtual async Task<Result> Stop()
        {
            try
            {
                await ProcessFinalize(1, FinalizeTimeout);
                ProcessKill();
                return ProcessResult();
            }
            catch (Exception e)
            {
                return e.ToError(ErrorType.Exception).ToResult();
            }
        }

        public virtual async Task<Result> Kill()
        {
            try
            {
                // Differs from Stop only in the arguments to ProcessFinalize: 2 and 2000 instead
                // of 1 and FinalizeTimeout.
                await ProcessFinalize(2, 2000);
                ProcessKill();
                return ProcessResult();
            }
            catch (Exception e)
            {
                return e.ToError(ErrorType.Exception).ToResult();
            }
        }

        #region process impl
        protected override ProcessPriorityClass? PriorityClass => null;

        /// <summary>
        /// A TimeoutMillis of 0 or below falls back to 2 * 60 * 60 * 1000 = 7,200,000 ms.
        /// </summary>
        protected override int Timeout => (Options.TimeoutMillis > 0) ? Options.TimeoutMillis : 2 * 60 * 60 * 1000; // default 2 hours

        protected override int FinalizeTimeout => 0; // send Kill immediately

        protected override void RegisterHandlers(Dictionary<string, Action<string>> map)
        {
            // Keys are protobuf message full names. Each handler parses the JSON payload with the
            // matching parser and raises the related event.
            map[EventFileCreated.Descriptor.FullName] = x => OnFileCreated(EventFileCreated.Parser.ParseJson(x));
            map[EventTraced.Descriptor.FullName] = x => OnTraced(EventTraced.Parser.ParseJson(x));

            // Raw encode Stats are wrapped into EventProgressed, so Progressed subscribers see one
            // event type for both payloads.
            map[Stats.Descriptor.FullName] = x => OnProgressed(Stats.Parser.ParseJson(x).ToEvent());
            map[EventProgressed.Descriptor.FullName] = x => OnProgressed(EventProgressed.Parser.ParseJson(x));

            // Error and EventErrored payloads both end in OnErrored, so either one sets the stored
            // error and raises Errored.
            _handlerTable[Error.Descriptor.FullName] = x => OnErrored(Error.Parser.ParseJson(x).ToEvent());
            _handlerTable[EventErrored.Descriptor.FullName] = x => OnErrored(EventErrored.Parser.ParseJson(x));
        }

        /// <summary>
        /// Wraps a raw output line together with the pipe it came from and raises it as Traced.
        /// </summary>
        protected override void HandleLine(string line, StdPipe pipe)
        {
            var msg = new EventTraced { Trace = new Trace { Line = line, StdPipe = pipe } };
            OnTraced(msg);
        }

        protected override void HandleException(Exception error)
        {
            OnErrored(error.ToEvent());
        }
        #endregion

        #region event handlers
        protected virtual void OnCompleted()
        {
            // Builds the event from a fresh ProcessResult() call, so the event reflects any error
            // stored by OnErrored before completion.
            Completed?.Invoke(this, ProcessResult().ToEvent());
        }
        protected virtual void OnFileCreated(EventFileCreated e)
        {
            FileCreated?.Invoke(this, e);
        }
        protected virtual void OnTraced(EventTraced e)
        {
            Traced?.Invoke(this, e);
        }
        protected virtual void OnProgressed(EventProgressed e)
        {
            Progressed?.Invoke(this, e);
        }
        protected virtual void OnErrored(Exception e)
        {
            var onErrored = e.ToEvent();
            // The error is stored here and again in the EventErrored overload it forwards to; the
            // second write sets the same value.
            EmbeddedExecutableResult.Error = onErrored.Error;
            OnErrored(onErrored);
        }
        protected virtual void OnErrored(EventErrored e)
        {
            // The error is kept on EmbeddedExecutableResult even when no handler is subscribed.
            EmbeddedExecutableResult.Error = e.Error;
            Errored?.Invoke(this, e);
        }
        #endregion
    }
}
