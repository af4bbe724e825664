/*
 * Helpers for the cut service. They provide event wrappers for results, exceptions, errors and
 * output lines, the two vid-sdk command lines built from Options, argument quoting, and Start
 * shortcuts on ICutter that fill Options before running.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Pelberia.Vid.Sdk.Model.Common;
using Pelberia.Vid.Sdk.Model.Cut;
using Pelberia.Vid.Sdk.Model.System;
using Pelberia.Vid.Sdk.Service.Common;

namespace Pelberia.Vid.Sdk.Service.Cut
{
    public static class Extensions
    {
        public static EventCompleted ToEvent(this Result result)
        {
            return new EventCompleted { Result = result };
        }

        public static EventErrored ToEvent(this Exception error)
        {
            return new EventErrored { Error = new Error { Message = error.Message, Type = ErrorType.Exception, StackTrace = error.FullDetails() } };
        }

        public static EventErrored ToEvent(this Error error)
        {
            return new EventErrored { Error = error };
        }

        public static EventTraced ToEvent(this string message, StdPipe pipe)
        {
            return new EventTraced { Trace = new Trace { Line = message, StdPipe = pipe } };
        }

        /// <summary>
        /// Every flag is written whether or not it is set, and Output goes in without the export
        /// default. For example, StartMicros 2000000, input a.mp4, output out, name thumb and
        /// 640x360 gives --img-at-timestamp 2000000 --input "a.mp4" --output "out" --name "thumb"
        /// --target-width 640 --target-height 360 --keyframe.
        /// </summary>
        public static string ToImageCommand(this Options options)
        {
            return $"--img-at-timestamp {options.StartMicros} --input {QuoteArgument(options.Input)} --output {QuoteArgument(options.Output)} --name {QuoteArgument(options.Name)} --target-width {options.TargetWidth} --target-height {options.TargetHeight} --keyframe";
        }

        /// <summary>
        /// Uses Windows-style quoting: backslashes are doubled only before a quote or the closing
        /// quote, and a quote gets one more backslash. For example, ab\ becomes "ab\\", and null
        /// gives "".
        /// </summary>
        internal static string QuoteArgument(string value)
        {
            var sb = new StringBuilder("\"");
            var backslashes = 0;
            foreach (var c in value ?? "")
            {
                if (c == '\\') { backslashes++; continue; }
                sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                sb.Append(c);
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Flags go in a fixed order. Best-streams, target-bps, name and log level are added only
        /// when set, while start, stop, title, input and output are written every time, so unset
        /// values appear with their defaults. Example: BestStreams, name clip, 1000000 to 5000000,
        /// title T, input a.ts and no output gives --mux-cut --best-streams --name "clip"
        /// --start-micros 1000000 --stop-micros 5000000 --title "T" -i "a.ts" -o "export".
        /// </summary>
        public static string ToCutCommand(this Options options)
        {
            var b = new[]
            {
                "--mux-cut"
            }.ToList();
            
            if (options.BestStreams)
                b.Add($"--best-streams");
            if (options.HasTargetBps)
                b.Add($"--target-bps {options.TargetBps}");
            if (options.HasName)
                b.Add($"--name {QuoteArgument(options.Name)}");
            b.Add($"--start-micros {options.StartMicros}");
            b.Add($"--stop-micros {options.StopMicros}");
            if (options.HasLogLevel)
                b.Add("--av-log-level " + QuoteArgument(options.LogLevel));
            b.Add("--title " + QuoteArgument(options.Title));
            b.Add("-i " + QuoteArgument(options.Input));
            b.Add("-o " + QuoteArgument(options.OutputString()));

            return string.Join(" ", b);
        }

        public static string OutputString(this Options options)
        {
            // An unset or empty Output becomes export; the image command does not use this.
            return string.IsNullOrEmpty(options.Output) ? "export" : options.Output;
        }

        public static async Task<Result> Start(this ICutter cutter, Options options)
        {
            // Replaces the cutter's whole Options object.
            cutter.Options = options;
            return await cutter.Start();
        }

        public static async Task<Result> Start(this ICutter cutter, string input = null, string output = null, string title = null
            , string name = null, long? start = null, long? stop = null, bool? bestStreams = null, string workingDir = null, string logLevel = null, int? timeout = null)
        {
            var options = new Options();
            if (input != null) options.Input = input!;
            if (output != null) options.Output = output!;
            if (title != null) options.Title = title!;
            if (name != null) options.Name = name!;
            if (start != null) options.StartMicros = start!.Value;
            if (stop != null) options.StopMicros = stop!.Value;
            if (bestStreams != null) options.BestStreams = bestStreams!.Value;
            if (workingDir != null) options.WorkingDirectory = workingDir!;
            if (logLevel != null) options.LogLevel = logLevel!;
            if (timeout != null) options.TimeoutMillis = timeout!.Value;

            // The merge runs last, so any field already set on cutter.Options overrides the
            // matching argument.
            options.MergeFrom(cutter.Options);

            return await cutter.Start(options);
        }
    }
}
