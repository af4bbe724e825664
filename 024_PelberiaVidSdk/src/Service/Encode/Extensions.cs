using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Pelberia.Vid.Sdk.Model.Common;
using Pelberia.Vid.Sdk.Model.Encode;
using Pelberia.Vid.Sdk.Service.Common;
using static Pelberia.Vid.Sdk.Service.Cut.Extensions;

namespace Pelberia.Vid.Sdk.Service.Encode
{
    public static class Extensions
    {
        public static EventCompleted ToEvent(this Result result) => new EventCompleted { Result = result };
        public static EventErrored ToEvent(this Exception error) => new EventErrored { Error = new Error { Message = error.Message, Type = ErrorType.Exception, StackTrace = error.FullDetails() } };
        public static EventErrored ToEvent(this Error error) => new EventErrored { Error = error };
        public static EventProgressed ToEvent(this Stats stats) => new EventProgressed { Stats = stats };
        public static EventPreviewCreated ToEvent(this Preview preview) => new EventPreviewCreated { Preview = preview };

        /// <summary>Has the encoder publish a live preview (ZMQ) of the video and the audio, each on a free local port.</summary>
        public static Options Preview(this Options options)
        {
            options.PreviewUrlVideo = "tcp://127.0.0.1:" + FreeLocalPort();
            options.PreviewUrlAudio = "tcp://127.0.0.1:" + FreeLocalPort();
            return options;
        }

        /// <summary>Captures from the given devices (audio may be none).</summary>
        public static Options Device(this Options options, Device video, Device audio)
        {
            options.DeviceVideo = video;
            options.DeviceAudio = audio;
            return options;
        }

        /// <summary>The encoder's name of a variants preset: its proto name in lower case (MASTER_ONLY is master_only).</summary>
        public static string ToVariantString(this VariantsPreset preset)
            => VidSdkModelEncodeReflection.Descriptor.FindTypeByName<EnumDescriptor>(nameof(VariantsPreset))
                .FindValueByNumber((int)preset).Name.ToLowerInvariant();

        private static int FreeLocalPort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The encoder's arguments: each option that is set, as "--" and its field name in kebab
        /// case (input becomes --input, hls_segment_len becomes --hls-segment-len). A true flag is
        /// given alone, an enum by its proto name in lower case, a message in JSON, and a repeated
        /// field once per item. The working directory is where the process runs, not an argument.
        /// </summary>
        public static string ToEncodeCommand(this Options options) => string.Join(" ", OptionArguments(options));

        /// <summary>
        /// Records a stream (the DVR): the title, the fallback input used when the main one drops,
        /// and the packet reorder queue when one is given, then the options.
        /// </summary>
        public static string ToDVRCommand(this Options options, string title, string fallbackInputUrl, int packetReorderQueueSize = 0)
        {
            var b = new List<string> { "--dvr", "--title " + QuoteArgument(title) };
            if (!string.IsNullOrEmpty(fallbackInputUrl))
                b.Add("--fallback-input-url " + QuoteArgument(fallbackInputUrl));
            if (packetReorderQueueSize > 0)
                b.Add($"--packet-reorder-queue-size {packetReorderQueueSize}");
            b.AddRange(OptionArguments(options, Options.Descriptor.FindFieldByNumber(Options.TitleFieldNumber)));
            return string.Join(" ", b);
        }

        /// <summary>Checks a recording: reads the given number of frames of the input.</summary>
        public static string ToDVRCheckCommand(this Options options, int numFramesToCheck)
            => $"--dvr-check --num-frames {numFramesToCheck} --input {QuoteArgument(options.Input)}";

        /// <summary>Verifies an encoding of the input with the given options.</summary>
        public static string ToVerifyCommand(this Options options)
            => string.Join(" ", new[] { "--verify" }.Concat(OptionArguments(options)));

        private static IEnumerable<string> OptionArguments(IMessage options, FieldDescriptor skip = null)
        {
            foreach (var field in options.Descriptor.Fields.InFieldNumberOrder())
            {
                if (field == skip || field.FieldNumber == Options.WorkingDirectoryFieldNumber)
                    continue;

                var flag = "--" + field.Name.Replace('_', '-');
                var value = field.Accessor.GetValue(options);

                if (field.IsRepeated)
                {
                    foreach (var item in (IEnumerable)value)
                        yield return flag + " " + Argument(field, item);
                    continue;
                }

                // A field with presence is given only when set; a message only when there is one.
                var isSet = field.HasPresence ? field.Accessor.HasValue(options) : value != null && !Equals(value, Default(field));
                if (!isSet)
                    continue;

                if (field.FieldType == FieldType.Bool)
                {
                    if ((bool)value)
                        yield return flag;
                    continue;
                }

                yield return flag + " " + Argument(field, value);
            }
        }

        private static object Default(FieldDescriptor field) => field.FieldType switch
        {
            FieldType.Bool => false,
            FieldType.String => string.Empty,
            FieldType.Message => null,
            FieldType.Enum => 0,
            FieldType.Int64 or FieldType.SInt64 or FieldType.SFixed64 => 0L,
            _ => 0,
        };

        private static string Argument(FieldDescriptor field, object value) => field.FieldType switch
        {
            FieldType.String => QuoteArgument((string)value),
            FieldType.Message => QuoteArgument(JsonFormatter.Default.Format((IMessage)value)),
            FieldType.Enum => field.EnumType.FindValueByNumber(Convert.ToInt32(value))?.Name.ToLowerInvariant() ?? value.ToString(),
            _ => Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture),
        };
    }
}
