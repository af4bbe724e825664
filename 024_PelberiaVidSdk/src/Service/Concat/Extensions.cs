/*
 * Helpers for the concatenation service. They wrap results, exceptions, stats, errors and lines as
 * events, build the vid-sdk concatenate command line from Options, and provide Start shortcuts on
 * IConcat that fill in Options before running.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Pelberia.Vid.Sdk.Model.Common;
using Pelberia.Vid.Sdk.Model.Cut;
using Pelberia.Vid.Sdk.Model.System;
using Stats = Pelberia.Vid.Sdk.Model.Encode.Stats;
using Pelberia.Vid.Sdk.Service.Common;

namespace Pelberia.Vid.Sdk.Service.Concat
{
    public static class Extensions
    {
        public static EventCompleted ToEvent(this Result result)
        {
            return new EventCompleted { Result = result };
        }

        public static EventErrored ToEvent(this Exception error)
        {
            // The full FullDetails dump becomes the stack trace of an Exception-typed error.
            return new EventErrored { Error = new Error { Message = error.Message, Type = ErrorType.Exception, StackTrace = error.FullDetails() } };
        }

        public static EventProgressed ToEvent(this Stats stats)
        {
            return new EventProgressed { Stats = stats };
        }

        public static EventErrored ToEvent(this Error error)
        {
            return new EventErrored { Error = error };
        }

        public static EventTraced ToEvent(this string message, StdPipe pipe)
        {
            return new EventTraced { Trace = new Trace { Line = message, StdPipe = pipe } };
        }

        public static string ToConcatCommand(this Options options)
        {
            // Fixed parts come first, then optional flags, and empty entries are dropped before
            // joining with single spaces. For example, Input in.json, no Output, height 720 and
            // width 1280 gives --concatenate -i "in.json" -o "concat.mp4" --target-height 720
            // --target-width 1280. The three fixed parts keep Aggregate from running on an empty
            // sequence.
            return new[]
            {
                "--concatenate",
                "-i " + QuoteArgument(options.Input),
                "-o " + QuoteArgument(options.OutputString())
            }.Concat(new[]
            {
                options.HasTargetHeight ? $"--target-height {options.TargetHeight}" : "",
                options.HasTargetWidth ? $"--target-width {options.TargetWidth}" : "",
                options.HasLogLevel ? "--av-log-level " + QuoteArgument(options.LogLevel) : "",
                (options.HasVideoOnly && options.VideoOnly) ? "--video-only" : "",
            }).Where(s => s.Length > 0).ToList().Aggregate((s1, s2) => s1 + " " + s2);
        }

        /// <summary>
        /// Quotes one argument by Windows command-line rules. Backslashes stay literal except
        /// before a quote or the closing quote, where they are doubled, and a quote gets one extra
        /// backslash. For example, C:\dir\ becomes "C:\dir\\" and a"b becomes "a\"b"; null gives
        /// "".
        /// </summary>
        private static string QuoteArgument(string value)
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

        public static string OutputString(this Options options)
        {
            // An unset or empty Output becomes concat.mp4.
            return string.IsNullOrEmpty(options.Output) ? "concat.mp4" : options.Output;
        }

        public static async Task<Result> Start(this IConcat concatter, Options options)
        {
            // Replaces the instance's whole Options object rather than merging into it.
            concatter.Options = options;
            return await concatter.Start();
        }

        public static async Task<Result> Start(this IConcat concatter, string input = null, string output = null, long? targetHeight = null
            , string logLevel = null, int? timeout = null)
        {
            var options = new Options();
            if (input != null) options.Input = input!;
            if (output != null) options.Output = output!;
            if (targetHeight != null) options.TargetHeight = targetHeight!.Value;
            if (logLevel != null) options.LogLevel = logLevel!;
            if (timeout != null) options.TimeoutMillis = timeout!.Value;

            // The merge runs last, so any field already set on concatter.Options is copied over
            // the values given as arguments.
            options.MergeFrom(concatter.Options);

            return await concatter.Start(options);
        }
    }
}
