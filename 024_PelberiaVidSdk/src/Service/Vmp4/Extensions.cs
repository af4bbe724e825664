/*
 * Provides three kinds of helpers around a Vmp4 Options message: fluent setters, converters that
 * wrap results, exceptions, errors, trace lines and info into event messages, and builders that
 * turn Options into a command-line argument string. ToIndexCommand requires an input and reads the
 * text of the index flag from an option declared on the Vmp4IndexOperation enum in the protobuf
 * descriptor. It then appends flags in a fixed order. ToReindexCommand emits a fixed merge index.
 * Both quote the input through QuoteArgument.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Google.Protobuf.Reflection;
using Pelberia.Vid.Sdk.Model.Common;
using Pelberia.Vid.Sdk.Model.System;
using Pelberia.Vid.Sdk.Model.Vmp4;
using static Pelberia.Vid.Sdk.Service.Common.Extensions;

namespace Pelberia.Vid.Sdk.Service.Vmp4
{
    public static class Extensions
    {
        /// <summary>
        /// Each setter changes the Options it is given and returns that same instance, so calls
        /// chain, e.g. options.Create().Input(path).Info().
        /// </summary>
        public static Options Create(this Options options) { options.Operation = Vmp4IndexOperation.Create; return options; }
        public static Options Input(this Options options, string input) { options.Input = input; return options; }
        public static Options Info(this Options options) { options.Info = true; return options; }

        //
        // Events
        //

        public static EventCompleted ToEvent(this Result result) => new EventCompleted { Result = result };
        /// <summary>
        /// The exception becomes an error typed EmbeddedExecutable, with FullDetails supplying the
        /// stack trace text.
        /// </summary>
        public static EventErrored ToEvent(this Exception error) => new EventErrored { Error = new Error { Message = error.Message, Type = ErrorType.EmbeddedExecutable, StackTrace = error.FullDetails() } };
        public static EventErrored ToEvent(this Error error) => new EventErrored { Error = error };
        public static EventTraced ToEvent(this string message, StdPipe pipe) => new EventTraced { Trace = new Trace { Line = message, StdPipe = pipe } };
        public static EventVmp4Info ToEvent(this Vmp4Info vmp4Info) => new EventVmp4Info { Info = vmp4Info };

        //
        // Create & Index Commands
        //

        public static string ToIndexCommand(this Options options)
        {
            // A null or empty input throws before any argument is built.
            if (string.IsNullOrEmpty(options.Input))
            {
                throw new Exception("Need to specify input in options.");
            }

            string index = default;
            // Unset adds no --index flag. Other values are looked up by finding the enum type by
            // its CLR name, taking the value with the same number and reading its NameDisplay
            // string option.
            if (options.Operation != Vmp4IndexOperation.Unset)
            {
                index = VidSdkModelVmp4Reflection.Descriptor
                    .FindTypeByName<EnumDescriptor>(typeof(Vmp4IndexOperation).Name)
                    .FindValueByNumber((int)options.Operation)
                    .GetOption<string>(VidSdkModelCommonExtensions.NameDisplay)
                    ;
            }

            var parameters = new List<string>();

            parameters.Add("--input " + QuoteArgument(options.Input));

            // The looked-up string is checked as well, so a value with no display text also leaves
            // out --index.
            if (!string.IsNullOrEmpty(index))
            {
                parameters.Add("--index " + index);
            }

            if (options.Info)
            {
                parameters.Add("--info");
            }

            // --sequential is added only when the field was set explicitly and is true.
            if (options.HasSequential && options.Sequential)
            {
                parameters.Add("--sequential");
            }

            // Flags are joined with single spaces, e.g. input C:\a.mp4 with Info set gives:
            // --input "C:\a.mp4" --info.
            return string.Join(" ", parameters);
        }

        public static string ToReindexCommand(this Options options)
        {

            if (string.IsNullOrEmpty(options.Input))
            {
                throw new Exception("Need to specify input in options.");
            }

            var parameters = new List<string> {
                "--input " + QuoteArgument(options.Input),
                "--index merge_to_single",
            };

            return string.Join(" ", parameters);
        }

        private static string QuoteArgument(string value)
        {
            // Backslashes in front of a double quote are doubled and the quote is escaped, so a"b
            // becomes a\"b and a\"b becomes a\\\"b.
            var escaped = Regex.Replace(value, @"(\\*)""", "$1$1\\\"");
            // Trailing backslashes are doubled so they do not escape the closing quote added next;
            // dir\ becomes "dir\\".
            escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }
    }
}
