/*
 * Locates a native executable and runs it as a child process with redirected stdin, stdout and
 * stderr, steering it by writing text commands to stdin. Subclasses supply the executable name,
 * timeouts, priority, line and exception handlers, and a table of prefix handlers. ProcessStart
 * comes first: it sets the single running process and the stdout and stderr close signals that
 * ProcessCompleted waits on. Finalize, pause and resume then write control words to stdin, and
 * ProcessKill ends the process, copies its exit code into EmbeddedExecutableResult and clears the
 * slot. Output lines are routed by prefix, and failures are recorded through ProcessException,
 * which keeps the first error.
 */
using System;
using System.IO;
using File = System.IO.File;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Reflection;
using Serilog;
using Pelberia.Vid.Sdk.Model.System;
using static Pelberia.Vid.Sdk.Service.Common.Extensions;
using Pelberia.Vid.Sdk.Model.Common;

namespace Pelberia.Vid.Sdk.Util
{
    public abstract class EmbeddedExecutableInvoker
    {
        /// <summary>
        /// Without an explicit path the executable is searched for here, and the path stays null if
        /// nothing is found.
        /// </summary>
        public EmbeddedExecutableInvoker(bool trace = false, string embeddedExecutablePath = null)
        {
            EmbeddedExecutableTraceEnabled = trace;
            EmbeddedExecutablePath = embeddedExecutablePath ?? EmbeddedExecutable();
            Verbose("using EmbeddedExecutable = " + EmbeddedExecutablePath);
        }

        protected abstract string ExecutableName();

        /// <summary>
        /// The first non-null match wins, tried next to the entry, calling and executing
        /// assemblies, then in the current directory, then through the deps.json lookup.
        /// </summary>
        protected string EmbeddedExecutable()
        {
            return EmbeddedExecutable(Assembly.GetEntryAssembly())
            ?? EmbeddedExecutable(Assembly.GetCallingAssembly())
            ?? EmbeddedExecutable(Assembly.GetExecutingAssembly())
            ?? EmbeddedExecutable(Directory.GetCurrentDirectory())
            ?? NetcoreFinder.FindEmbeddedExecutable(ExecutableName())
            ;
        }

        /// <summary>
        /// A null assembly or one with no file location yields null, so the search moves on to the
        /// next source.
        /// </summary>
        protected string EmbeddedExecutable(Assembly assembly)
        {
            var location = assembly?.Location;
            if (string.IsNullOrWhiteSpace(location))
            {
                return null;
            }

            return EmbeddedExecutable(new FileInfo(location).DirectoryName);
        }

        protected string EmbeddedExecutable(string root)
        {
            if (string.IsNullOrWhiteSpace(root)) { return null; }

            // The file name is ExecutableName plus .exe on Windows, .tsk on Mac and nothing on
            // Linux.
            var executable = ExecutableName() + OperatingSystem.BinaryExtension();
            var runtime = OperatingSystem.RuntimeName;
            // Linux runtime folders are split by architecture, so linux becomes linux-x64, or
            // linux-arm64 for an Arm64 process; osx and win are used unchanged.
            if (runtime == "linux")
            { // need to differentiate
                runtime = "linux-x64";
                if (RuntimeInformation.ProcessArchitecture == Architecture.Arm64)
                {
                    runtime = "linux-arm64";
                }
            }

            // Candidates are checked in this order and the first existing file is returned.
            foreach (var path in new [] {
                Path.Combine(root, "vidsdk", executable),
                Path.Combine(root, executable),
                Path.Combine(root, "Native", "vidsdk", executable),
                Path.Combine(root, "Native", "vidsdk", "arm", executable),
                Path.Combine(root, "runtimes", runtime, "native", "any", executable),
            })
            {
                if (File.Exists(path))
                {
                    return path;
                }
            }
            return null;
        }

        /// <summary>
        /// State shared by start, finalize, pause, resume and kill. The process reference is set by
        /// ProcessStart and cleared only by a ProcessKill that sees the process exit.
        /// </summary>
        public Process EmbeddedExecutableProcess;
        public Task ProcessCompleted;
        public TaskCompletionSource<bool> StdoutClosed;
        public TaskCompletionSource<bool> StderrClosed;
        protected object EmbeddedExecutableProcessLock = new object();
        /// <summary>
        /// Begins as success; errors and nonzero exit codes later turn it into a failure.
        /// </summary>
        public Result EmbeddedExecutableResult = Success;

        protected bool EmbeddedExecutableTraceEnabled;
        protected string EmbeddedExecutablePath;

        /// <summary>
        /// A new Result is built on each read, so each instance gets its own object.
        /// </summary>
        private static Result Success => new Result { Success = true };

        /// <summary>
        /// Highest finalize level requested so far. Levels must strictly increase: 1 then 2 passes,
        /// but 1 then 1 or 2 then 1 throws.
        /// </summary>
        private int FinalizeLevel;
        protected void ThrowIfFinalized(int finalize)
        {
            if (FinalizeLevel >= finalize)
            {
                throw new Exception("Already Finalized");
            }
            FinalizeLevel = finalize;
        }

        protected void ThrowIfRunning()
        {
            // Only one process runs per instance; a second start throws until ProcessKill clears
            // the reference.
            if (EmbeddedExecutableProcess != null)
            {
                throw new EmbeddedExecutableInvokerException("Process Already Running.");
            }
        }

        /// <summary>
        /// A separate type lets ProcessStart rethrow it instead of recording it as a process
        /// failure.
        /// </summary>
        protected class EmbeddedExecutableInvokerException : EmbeddedExecutableException
        {
            public EmbeddedExecutableInvokerException(string message) : base(message)
            {
            }
        }

        /// <summary>
        /// The working directory defaults to the executable's folder. The handlers read
        /// StdoutClosed and StderrClosed when each line arrives, so they use the signals
        /// ProcessStart set for this run.
        /// </summary>
        protected virtual Process ProcessCreate(string args, string workingDir = null)
        {
            var process = new Process {
                StartInfo = new ProcessStartInfo
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = EmbeddedExecutablePath,
                    Arguments = args,
                    RedirectStandardInput = true,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    WorkingDirectory = workingDir ?? Path.GetDirectoryName(EmbeddedExecutablePath),
                },
                EnableRaisingEvents = true,
            };

            // A null Data marks end of stream; ProcessLine then completes the matching close
            // signal.
            process.OutputDataReceived += new DataReceivedEventHandler((s, e) => ProcessLine((Process)s, e.Data, StdPipe.Out, StdoutClosed));
            process.ErrorDataReceived += new DataReceivedEventHandler((s, e) => ProcessLine((Process)s, e.Data, StdPipe.Err, StderrClosed));

            return process;
        }

        protected virtual async Task ProcessStart(string args, string workingDir = null, int timeoutMillis = -1)
        {
            try
            {
                Task<Task> finished = default;
                Task completed = default;

                // All setup runs under the lock, so two concurrent starts cannot both pass
                // ThrowIfRunning.
                lock (EmbeddedExecutableProcessLock)
                {
                    ThrowIfRunning();
                    StdoutClosed = new TaskCompletionSource<bool>();
                    StderrClosed = new TaskCompletionSource<bool>();
                    EmbeddedExecutableProcess = ProcessCreate(args, workingDir);
                    EmbeddedExecutableProcess.Start();
                    EmbeddedExecutableProcess.SetPriority(PriorityClass);
                    EmbeddedExecutableProcess.BeginErrorReadLine();
                    // The close signals complete only after these readers reach end of stream, so
                    // reading must start for the wait below to finish.
                    EmbeddedExecutableProcess.BeginOutputReadLine();
                    Verbose($"({EmbeddedExecutableProcess?.Id}) ProcessStart(" + args + ")" + (string.IsNullOrWhiteSpace(workingDir) ? "" : $" in {workingDir}"));

                    // A timeoutMillis of zero or less falls back to the subclass Timeout.
                    int timeoutMs = timeoutMillis > 0 ? timeoutMillis : Timeout;
                    // Completion requires the exit and both streams drained, so trailing output is
                    // handled before the run counts as done.
                    completed = Task.WhenAll(
                        EmbeddedExecutableProcess.WaitForExitAsync(),
                        StdoutClosed.Task,
                        StderrClosed.Task
                    );
                    finished = Task.WhenAny(
                        Task.Delay(timeoutMs),
                        completed
                    );
                    // ProcessFinalize waits on this WhenAny task, which also finishes when the
                    // timeout elapses.
                    ProcessCompleted = finished;
                }
                // On timeout this throws into the catch below, which records the error; ending the
                // process is left to ProcessKill.
                if (await finished != completed)
                {
                    throw new Exception("Timeout");
                }
            }
            catch (EmbeddedExecutableInvokerException)
            { // Don't re-handle exceptions
                throw;
            }
            catch (Exception e)
            {
                // Start failures and timeouts are recorded in the result and passed to
                // HandleException rather than thrown to the caller.
                ProcessException(e);
            }
        }

        /// <summary>
        /// finalize is both the level checked by ThrowIfFinalized and the number of "finalize"
        /// lines written. If no process is running or it has exited, only the level is recorded.
        /// </summary>
        protected virtual async Task ProcessFinalize(int finalize, int timeoutMillis)
        {
            Task completed;
            Process p;
            lock (EmbeddedExecutableProcessLock)
            {
                ThrowIfFinalized(finalize);
                Verbose($"({EmbeddedExecutableProcess?.Id}) ProcessFinalize({finalize})");
                p = EmbeddedExecutableProcess;
                completed = ProcessCompleted;
            }

            var writeTasks = new List<Task>();
            try
            {
                if (p == null || p.HasExited)
                {
                    return;
                }

                // E.g. finalize 2 writes two lines.
                for (var i = 0; i < finalize; i++)
                {
                    writeTasks.Add(p.StandardInput.TryWriteLineAsync("finalize"));
                }
            }
            catch (Exception e)
            {
                Verbose(e, "Warning: failed to send finalize: " + e.Message);
            }

            // Waits timeoutMillis for completion. At level 1 it keeps waiting in FinalizeTimeout
            // slices until completion. At a higher level, which may be raised by a concurrent
            // call, it returns after the current slice. E.g. 5000 and 1000 wait 5 s, then 1 s at a
            // time.
            var timeoutMs = timeoutMillis;
            while (timeoutMs > 0)
            {
                Verbose($"({EmbeddedExecutableProcess?.Id}) ProcessFinalize: Waiting for {timeoutMs} ms");
                if ((await Task.WhenAny(
                    completed,
                    Task.Delay(timeoutMs)
                )) == completed)
                {
                    return;
                }

                if (FinalizeLevel > 1)
                {
                    return;
                }

                timeoutMs = FinalizeTimeout;
            }

            // Reached only when a timeout value is zero or negative, and it just waits for the
            // queued writes.
            await Task.WhenAll(writeTasks); // HACK: this is really just to warn the stream is broken if the above fails
        }

        /// <summary>
        /// Writes "pause" to stdin; this does nothing when no process is running or it has exited,
        /// and failures are only logged.
        /// </summary>
        protected virtual async Task ProcessPause()
        {
            Process p;
            lock (EmbeddedExecutableProcessLock)
            {
                Verbose($"({EmbeddedExecutableProcess?.Id}) ProcessPause()");
                p = EmbeddedExecutableProcess;
            }

            try
            {
                if (p == null || p.HasExited)
                {
                    return;
                }

                // Write errors are swallowed inside TryWriteLineAsync, so the catch here covers
                // failures from the process checks.
                await p.StandardInput.TryWriteLineAsync("pause");
            }
            catch (Exception e)
            {
                Verbose(e, "Warning: failed to send pause signal: " + e.Message);
            }
        }

        /// <summary>
        /// Mirror of ProcessPause that writes "resume".
        /// </summary>
        protected virtual async Task ProcessResume()
        {
            Process p;
            lock (EmbeddedExecutableProcessLock)
            {
                Verbose($"({EmbeddedExecutableProcess?.Id}) ProcessResume()");
                p = EmbeddedExecutableProcess;
            }

            try
            {
                if (p == null || p.HasExited)
                {
                    return;
                }

                await p.StandardInput.TryWriteLineAsync("resume");
            }
            catch (Exception e)
            {
                Verbose(e, "Warning: failed to send resume signal: " + e.Message);
            }
        }

        /// <summary>
        /// Runs entirely under the lock, so it cannot overlap a start, pause, resume or finalize
        /// lookup.
        /// </summary>
        protected virtual void ProcessKill()
        {
            lock (EmbeddedExecutableProcessLock)
            {
                var process = EmbeddedExecutableProcess;
                if (process == null)
                {
                    return;
                }

                try
                {
                    if (!process.HasExited)
                    {
                        // Kill returns before the exit is observed, so the exit is awaited up to
                        // Timeout and HasExited is checked again below.
                        process.Kill();
                        process.WaitForExit(Timeout);
                    }

                    // A process still running after the wait throws into the catch, and the
                    // reference is kept so a later call can try again.
                    if (!process.HasExited)
                    {
                        throw new Exception("Process still running");
                    }

                    // Exit code 0 sets success, but an error already recorded, for instance a
                    // timeout, forces Success to false below.
                    EmbeddedExecutableResult.Success = process.ExitCode == 0;
                    EmbeddedExecutableResult.ExitCode = process.ExitCode;
                    if (process.ExitCode != 0 && EmbeddedExecutableResult.Error == null)
                    {
                        EmbeddedExecutableResult.Error = new Error
                        {
                            Type = ErrorType.EmbeddedExecutable,
                            Message = $"Nonzero Exit Code: {process.ExitCode}",
                            StackTrace = LineInfo()
                        };
                    }

                    if (EmbeddedExecutableResult.Error != null)
                    {
                        EmbeddedExecutableResult.Success = false;
                    }

                    // Clearing the reference is what allows ProcessStart to run again on this
                    // instance.
                    EmbeddedExecutableProcess = null;
                    process.Dispose();
                }
                catch (Exception e)
                {
                    // The exit code can be read and attached only if the process has exited.
                    if (!process.HasExited)
                    {
                        Verbose(e, "Warning: failed to kill process: " + e.Message);
                        ProcessException(e);
                    }
                    else
                    {
                        ProcessException(e, process.ExitCode);
                    }
                }
            }
        }

        /// <summary>
        /// The caller-info attributes fill in the call site, giving a "file : member : line"
        /// string.
        /// </summary>
        static string LineInfo(
            [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0,
            [System.Runtime.CompilerServices.CallerMemberName] string memberName = null,
            [System.Runtime.CompilerServices.CallerFilePath] string filePath = null
            ) => $"{filePath} : {memberName} : {lineNumber}";

        /// <summary>
        /// The first recorded error wins, and the exit code is set only if none is present.
        /// Failures in HandleException are logged, not rethrown.
        /// </summary>
        protected virtual void ProcessException(Exception exception, int? exitCode = default)
        {
            try
            {
                lock (EmbeddedExecutableProcessLock)
                {
                    EmbeddedExecutableResult.Error = EmbeddedExecutableResult.Error ?? exception.ToError();

                    if (exitCode.HasValue && !EmbeddedExecutableResult.HasExitCode)
                    {
                        EmbeddedExecutableResult.ExitCode = exitCode.Value;
                    }
                }

                HandleException(exception);

            }catch(Exception e)
            {
                Verbose(e, "Warning: failed to handle exception: " + e.Message);
            }
        }

        /// <summary>
        /// A nonzero exit code becomes an error carrying that code; code 0 records nothing. A
        /// failure reading ExitCode is recorded too.
        /// </summary>
        protected virtual void ProcessExit(Process p)
        {
            int? exitCode = default;
            try
            {
                Verbose($"({EmbeddedExecutableProcess?.Id}) ProcessExit(code = {p.ExitCode})");

                if (p.ExitCode != 0)
                {
                    exitCode = p.ExitCode;
                    var ex = new Exception($"Exit Code = {p.ExitCode}");
                    ProcessException(ex, exitCode);
                }
            }
            catch (Exception e)
            {
                ProcessException(e, exitCode);
            }
        }

        protected virtual void ProcessLine(Process p, string line, StdPipe pipe, TaskCompletionSource<bool> closedTask)
        {
            try
            {
                if (line == null)
                {
                    // The null line ends the stream and completes the close signal ProcessStart
                    // waits on.
                    closedTask.SetResult(true);
                    return;
                }

                Information($"({EmbeddedExecutableProcess?.Id}) [{pipe.ToString().ToLower()}] {line}");

                line = line ?? "";
                // Splits at the first "->": "progress->42" calls a handler registered as
                // "progress" with "42". Lines with no arrow or an unknown prefix go whole to
                // HandleLine.
                var index = line.IndexOf("->");
                if (index != -1)
                {
                    var type = line.Substring(0, index); // get everything before ->
                    var content = line.Substring(index + 2); // get everything after ->

                    if (HandlerTable.TryGetValue(type, out var handler))
                    {
                        handler(content);
                        return;
                    }
                }

                HandleLine(line, pipe);
            }
            catch (Exception e)
            {
                ProcessException(e);
            }
        }

        protected virtual Result ProcessResult() => EmbeddedExecutableResult.FailOnError();

        /// <summary>
        /// Log output goes to Serilog only when tracing was enabled in the constructor.
        /// </summary>
        private void Information(Exception exception, string message = null) { if (EmbeddedExecutableTraceEnabled) { Log.Information(exception, message ?? exception.Message); } }
        private void Information(string message) { if (EmbeddedExecutableTraceEnabled) { Log.Information(message); } }
        private void Verbose(Exception exception, string message = null) { if (EmbeddedExecutableTraceEnabled) { Log.Verbose(exception, message ?? exception.Message); } }
        private void Verbose(string message) { if (EmbeddedExecutableTraceEnabled) { Log.Verbose(message); } }

        protected abstract int Timeout { get; }
        protected abstract int FinalizeTimeout { get; }
        protected abstract ProcessPriorityClass? PriorityClass { get; }
        protected abstract void HandleLine(string line, StdPipe pipe);
        protected abstract void HandleException(Exception error);
        protected abstract void RegisterHandlers(Dictionary<string, Action<string>> map);

        protected Dictionary<string, Action<string>> _handlerTable;
        /// <summary>
        /// RegisterHandlers runs once, on first access rather than in the constructor, and the
        /// filled table is reused after that.
        /// </summary>
        protected virtual Dictionary<string, Action<string>> HandlerTable
        {
            get
            {
                if (_handlerTable == null)
                {
                    _handlerTable = new Dictionary<string, Action<string>>();
                    RegisterHandlers(_handlerTable);
                }
                return _handlerTable;
            }
        }
    }

    /// <summary>
    /// Base exception; the invoker's nested subclass marks errors that ProcessStart rethrows
    /// unchanged.
    /// </summary>
    public class EmbeddedExecutableException : Exception
    {
        public EmbeddedExecutableException(string message) : base(message)
        {
        }

        public EmbeddedExecutableException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
