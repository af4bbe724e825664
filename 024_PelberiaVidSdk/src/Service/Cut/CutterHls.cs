/*
 * Runs the embedded vid-sdk executable either to cut a time range with --mux-cut or to grab one
 * image with --img-at-timestamp, and raises the tool's output as events. Options supplies both
 * command lines through ToCutCommand and ToImageCommand. Tool messages are routed by protobuf full
 * name in RegisterHandlers, and lines handed to HandleLine become Traced. Errors are written into
 * EmbeddedExecutableResult before Errored fires, and each public method returns exceptions as a
 * failed Result. Unlike the concatenation runner, this class has no progress event.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using Pelberia.Vid.Sdk.Model.Common;
using Pelberia.Vid.Sdk.Model.Cut;
using Google.Protobuf;
using Pelberia.Vid.Sdk.Model.System;
using Pelberia.Vid.Sdk.Service.Common;
using Pelberia.Vid.Sdk.Util;
using Error = Pelberia.Vid.Sdk.Model.Common.Error;
using ErrorType = Pelberia.Vid.Sdk.Model.Common.ErrorType;
using Trace = Pelberia.Vid.Sdk.Model.System.Trace;

namespace Pelberia.Vid.Sdk.Service.Cut
{
    public class CutterHls : EmbeddedExecutableInvoker, ICutter
    {
#pragma warning disable IDE0044 // Add readonly modifier
        public event EventCompletedHandler Completed;
        public event EventTracedHandler Traced;
        public event EventErroredHandler Errored;
        public event EventFileCreatedHandler FileCreated;
#pragma warning restore IDE0044 // Add readonly modifier

        public Options Options { get; set; } = new Options();

        public CutterHls(bool trace = false, string overrideEmbeddedExecutable = null) : base(trace, overrideEmbeddedExecutable)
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
                // The run is awaited, then ProcessKill is called, then Completed is raised with
                // ProcessResult(), which is also returned.
                await ProcessStart(Options.ToCutCommand(), Options.WorkingDirectory, -1);
                ProcessKill();
                OnCompleted();
                return ProcessResult();
            }
            catch (Exception e)
            {
                return e.ToError(ErrorType.Exception).ToResult();
            }
        }

        /// <summary>
        /// Follows the same flow as Start but with the image command, so Completed also fires after
        /// an image grab.
        /// </summary>
        public virtual async Task<Result> Image()
        {
            try
            {
                await ProcessStart(Options.ToImageCommand(), Options.WorkingDirectory, -1);
                ProcessKill();
                OnCompleted();
                return ProcessResult();
            }
            catch (Exception e)
            {
                return e.ToError(ErrorType.Exception).ToResult();
            }
        }

        public virtual async Task<Result> Stop()
        {
            try
            {
                // Uses this class's FinalizeTimeout of 0, whereas Kill passes 2000.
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
                // Asks the tool to finalize a second time and waits up to 2000 ms before the forced cleanup.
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
        /// A TimeoutMillis of 0 or below selects 6 * 60 * 60 * 1000 = 21,600,000 ms.
        /// </summary>
        protected override int Timeout => (Options.TimeoutMillis > 0) ? Options.TimeoutMillis : 6 * 60 * 60 * 1000; // default 6 hours

        protected override int FinalizeTimeout => 0; // send Kill immediately

        protected override void RegisterHandlers(Dictionary<string, Action<string>> map)
        {
            // Keys are protobuf full names, and each entry parses the JSON payload and raises the
            // matching event. No progress payloads are registered.
            map[EventFileCreated.Descriptor.FullName] = x => OnFileCreated(EventFileCreated.Parser.ParseJson(x));
            map[EventTraced.Descriptor.FullName] = x => OnTraced(EventTraced.Parser.ParseJson(x));

            // An Error payload is wrapped as EventErrored so both error forms take the same path
            // through OnErrored.
            _handlerTable[Error.Descriptor.FullName] = x => OnErrored(Error.Parser.ParseJson(x).ToEvent());
            _handlerTable[EventErrored.Descriptor.FullName] = x => OnErrored(EventErrored.Parser.ParseJson(x));
        }

        /// <summary>
        /// Wraps a raw output line with its pipe as a Trace and raises Traced.
        /// </summary>
        protected override void HandleLine(string line, StdPipe pipe)
        {
            var msg = new EventTraced { Trace = new Trace { Line = line, StdPipe = pipe } };
            OnTraced(msg);
        }

        /// <summary>
        /// The exception is converted with the Cut ToEvent, whose stack trace is the FullDetails
        /// dump.
        /// </summary>
        protected override void HandleException(Exception error)
        {
            OnErrored(error.ToEvent());
        }
        #endregion

        #region event handlers
        protected virtual void OnCompleted()
        {
            // Reads ProcessResult() at raise time, so an error stored earlier by OnErrored is
            // included.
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
        protected virtual void OnErrored(Exception e)
        {
            var onErrored = e.ToEvent();
            // Stores the error, then forwards to the EventErrored overload, which stores it again
            // and raises Errored.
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
