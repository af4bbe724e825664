using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Vid.Sdk.Model.Encode;
using Pelberia.Vid.Sdk.Service.Cut;
using Pelberia.Vid.Sdk.Service.Encode;
using CutOptions = Pelberia.Vid.Sdk.Model.Cut.Options;

namespace Pelberia.Asset.EncodeClient
{
    public static class LogLevel
    {
        public const string quiet = "quiet";
        public const string panic = "panic";
        public const string fatal = "fatal";
        public const string error = "error";
        public const string warning = "warning";
        public const string info = "info";
        public const string verbose = "verbose";
        public const string debug = "debug";
        public const string trace = "trace";

        /// <summary>
        /// A log level is passed on only if it is in this list, so null, unknown or wrongly cased
        /// names fall back to the tool's default.
        /// </summary>
        internal static string[] Levels = new[] { quiet, panic, fatal, error, warning, info, verbose, debug, trace };
    }

    /// <summary>
    /// Builds encoder and cutter option sets and wraps each tool run in a process monitor; outputs
    /// for an asset go to outputFolder/assetId/hls.
    /// </summary>
    public static class VidSdkEncoder
    {
        private static char[] _pathDelimiters = { '\\', '/' };

        /// <summary>
        /// When set, copied into every encode and cut option set; null or empty leaves the tool's
        /// own working directory.
        /// </summary>
        public static string WorkingDirectory { get; set; }

        /// <summary>
        /// FOR INTERNAL USE ONLY
        /// </summary>
        /// <param name="pathToMp4">Path to the MP4 file for encoding</param>
        /// <param name="assetId">Used to calculate assets directory path</param>
        /// <param name="outputFolder">Destination for encoded files</param>
        /// <param name="isTransmux">Instructs to object's thread to start transmuxer</param>
        /// <param name="logLevel">Overrides default logging level, <see cref="Synergy.Asset.EncodeClient.LogLevel"/></param>
        /// <param name="throtMachine">vid-sdk Machine Level Throttle, min 300 max 400, warn values will adversely affect Encoding Performance</param>
        /// <param name="throtProcess">vid-sdk Process Level Throttle, min 200 max 300, warn values can adversely affect Captioning Performance </param>
        /// <param name="videoOnly">don't include audio in encoding output</param>
        /// <param name="variant">Variant configuration name</param>
        /// <param name="vmp4IndexCreate">Enables vid-sdk index.m3u8 file creation &amp; updates during encoding</param>
        /// <returns>EncodeProcessMonitor with EncodeProcessMonitor.EncoderEvents.Exited event when encoding done</returns>
        public static EncodeProcessMonitor EncodeMp4(string pathToMp4, string assetId, string outputFolder, bool isTransmux = false,
            string logLevel = null, string title = null, int? throtMachine = null, int? throtProcess = null,
            bool? videoOnly = null, string variant = null, bool vmp4IndexCreate = true,
            TimeSpan? maxEncodeTime = null, TimeSpan? terminateTimeout = null)
        {

            // Always a file encode: isLiveStream is passed as false.
            return Encode(pathToMp4, Path.Combine(outputFolder, assetId, "hls"), title, isTransmux, logLevel,
                throtMachine, throtProcess, false, videoOnly, variant, vmp4IndexCreate,
                maxEncodeTime, terminateTimeout);
        }

        /// <summary>
        /// FOR INTERNAL USE ONLY
        /// </summary>
        /// <param name="hlsFilePath">Path to the HLS master album file (.m3u8) to cut from</param>
        /// <param name="outputMp4Path">Path to file that will be used as cut output</param>
        /// <param name="startMilliseconds">Start time in milliseconds</param>
        /// <param name="endMilliseconds">End time in milliseconds</param>
        /// <param name="title">Title used for vid-sdk</param>
        /// <param name="logLevel">Overrides default logging level, <see cref="Synergy.Asset.EncodeClient.LogLevel"/></param>
        /// <returns>CutProcessMonitor with Cut process events</returns>
        public static (CutProcessMonitor Monitor, Func<string> FuncOutputFileName) MuxCutHls(string hlsFilePath, string outputMp4Path,
            int startMilliseconds, int endMilliseconds, string logLevel = null, string title = null)
        {
            // The int milliseconds widen to long before Cut multiplies them by 1000 into
            // microseconds, so 3,000,000 ms becomes 3,000,000,000 µs without overflowing int.
            return Cut(hlsFilePath, outputMp4Path, startMilliseconds, endMilliseconds, title, logLevel);
        }

        /// <summary>
        /// FOR INTERNAL USE ONLY
        /// </summary>
        /// <param name="assetId">Used to calculate assets directory path</param>
        /// <param name="outputPath">Path to output directory</param>
        /// <param name="listenUrl">The address where the application will listen</param>
        /// <param name="logLevel">Overrides default logging level, <see cref="Synergy.Asset.EncodeClient.LogLevel"/></param>
        /// <param name="title">Title used for vid-sdk</param>
        /// <param name="throtMachine">vid-sdk Machine Level Throttle, min 300 max 400, warn values will adversely affect Encoding Performance</param>
        /// <param name="throtProcess">vid-sdk Process Level Throttle, min 200 max 300, warn values can adversely affect Captioning Performance </param>
        /// <param name="startPreview">If false, starts processing w/o zmq. Useful for one time file transcode for example</param>
        /// <param name="variant"><see cref="EncodeClient.Variants"/></param>
        /// <param name="vmp4IndexCreate">Enables vid-sdk index.m3u8 file creation &amp; updates during encoding</param>
        /// <returns>EncodeProcessMonitor with EncodeProcessMonitor.EncoderEvents.Exited event when encoding done</returns>
        public static EncodeProcessMonitor StartRTMPServer(string assetId, string outputPath,
            Uri listenUrl = null, string logLevel = null, string title = null, int? throtMachine = null, int? throtProcess = null,
            bool startPreview = true, string variant = null, bool vmp4IndexCreate = true,
            TimeSpan? maxEncodeTime = null, TimeSpan? terminateTimeout = null)
        {
            // With no URL given, it listens on the local loopback at port 1935.
            listenUrl = listenUrl ?? new Uri("rtmp://127.0.0.1:1935");

            return StartRTMPServer(new[] { listenUrl }, Path.Combine(outputPath, assetId, "hls"), title, logLevel, throtMachine,
                 throtProcess, startPreview, variant, vmp4IndexCreate, maxEncodeTime, terminateTimeout);
        }

        /// <summary>
        /// FOR INTERNAL USE ONLY
        /// </summary>
        /// <param name="assetId">Used to calculate assets directory path</param>
        /// <param name="outputPath">Path to output directory</param>
        /// <param name="listenUrls">The address where the application will listen</param>
        /// <param name="logLevel">Overrides default logging level, <see cref="Synergy.Asset.EncodeClient.LogLevel"/></param>
        /// <param name="title">Title used for vid-sdk</param>
        /// <param name="throtMachine">vid-sdk Machine Level Throttle, min 300 max 400, warn values will adversely affect Encoding Performance</param>
        /// <param name="throtProcess">vid-sdk Process Level Throttle, min 200 max 300, warn values can adversely affect Captioning Performance </param>
        /// <param name="startPreview">If false, starts processing w/o zmq. Useful for one time file transcode for example</param>
        /// <param name="variant"><see cref="EncodeClient.Variants"/></param>
        /// <param name="vmp4IndexCreate">Enables vid-sdk index.m3u8 file creation &amp; updates during encoding</param>
        /// <returns>EncodeProcessMonitor with EncodeProcessMonitor.EncoderEvents.Exited event when encoding done</returns>
        public static EncodeProcessMonitor StartRTMPServer(string assetId, string outputPath,
            Uri[] listenUrls, string logLevel = null, string title = null, int? throtMachine = null, int? throtProcess = null,
            bool startPreview = true, string variant = null, bool vmp4IndexCreate = true, TimeSpan? maxEncodeTime = null, TimeSpan? terminateTimeout = null)
        {
            // Each URL gets its own encoder, all writing into the same hls folder.
            return StartRTMPServer(listenUrls, Path.Combine(outputPath, assetId, "hls"), title, logLevel, throtMachine,
                 throtProcess, startPreview, variant, vmp4IndexCreate, maxEncodeTime, terminateTimeout);
        }

        /// <summary>
        /// FOR INTERNAL USE ONLY
        /// </summary>
        /// <param name="assetId">Used to calculate assets directory path</param>
        /// <param name="outputPath">Path to output directory</param>
        /// <param name="rtmpServerUrl">Url to RTMP server, to which this object will send video stream</param>
        /// <param name="logLevel">Overrides default logging level, <see cref="Synergy.Asset.EncodeClient.LogLevel"/></param>
        /// <param name="title">Title used for vid-sdk</param>
        /// <param name="throtMachine">vid-sdk Machine Level Throttle, min 300 max 400, warn values will adversely affect Encoding Performance</param>
        /// <param name="throtProcess">vid-sdk Process Level Throttle, min 200 max 300, warn values can adversely affect Captioning Performance </param>
        /// <param name="startPreview">If false, starts processing w/o zmq. Useful for one time file transcode for example</param>
        /// <param name="variant"><see cref="EncodeClient.Variants"/></param>
        /// <param name="vmp4IndexCreate">Enables vid-sdk index.m3u8 file creation &amp; updates during encoding</param>
        /// <returns>EncodeProcessMonitor with EncodeProcessMonitor.EncoderEvents.Exited event when encoding done</returns>
        public static EncodeProcessMonitor StartRTMPClient(string assetId, string outputPath,
            Uri rtmpServerUrl = null, string logLevel = null, string title = null, int? throtMachine = null, int? throtProcess = null,
            bool startPreview = true, string variant = null, bool vmp4IndexCreate = true, TimeSpan? maxEncodeTime = null, TimeSpan? terminateTimeout = null)
        {
            // rtmpServerUrl defaults to null, but the private overload calls ToString on it, so a
            // null URL throws NullReferenceException.
            return StartRTMPClient(rtmpServerUrl, Path.Combine(outputPath, assetId, "hls"), title, logLevel, throtMachine,
                throtProcess, startPreview, variant, vmp4IndexCreate, maxEncodeTime, terminateTimeout);
        }

        /// <summary>
        /// FOR INTERNAL USE ONLY
        /// </summary>
        /// <param name="videoCaptureDevice"><see cref="Synergy.Vid.Sdk.Model.Encode.Options.Device"/></param>
        /// <param name="audioCaptureDevice"><see cref="Synergy.Vid.Sdk.Model.Encode.Options.Device"/></param>
        /// <param name="assetId">Used to calculate assets directory path</param>
        /// <param name="outputPath">Path to output directory</param>
        /// <param name="logLevel">Overrides default logging level, <see cref="Synergy.Asset.EncodeClient.LogLevel"/></param>
        /// <param name="title">Title used for vid-sdk</param>
        /// <param name="throtMachine">vid-sdk Machine Level Throttle, min 300 max 400, warn values will adversely affect Encoding Performance</param>
        /// <param name="throtProcess">vid-sdk Process Level Throttle, min 200 max 300, warn values can adversely affect Captioning Performance </param>
        /// <param name="startPreview">If false, starts processing w/o zmq. Useful for one time file transcode for example</param>
        /// <param name="variant"><see cref="EncodeClient.Variants"/></param>
        /// <param name="isDropAllowed">Drop captured frame if previous isn't ready yet</param>
        /// <param name="vmp4IndexCreate">Enables vid-sdk index.m3u8 file creation &amp; updates during encoding</param>
        /// <returns>EncodeProcessMonitor with EncodeProcessMonitor.EncoderEvents.Exited event when encoding done</returns>
        public static EncodeProcessMonitor StartLFVServer(Device videoCaptureDevice, Device audioCaptureDevice, string assetId = null,
            string outputPath = null, string logLevel = null, string title = null, int? throtMachine = null,
            int? throtProcess = null,
            bool startPreview = true, string variant = null, bool isDropAllowed = true, bool vmp4IndexCreate = true,
            TimeSpan? maxEncodeTime = null, TimeSpan? terminateTimeout = null)
        {
            // The hls path is built only when both parts are given; otherwise no OutputDirectory
            // is set and the tool's default applies.
            string output = null;
            if (!String.IsNullOrEmpty(outputPath) && !String.IsNullOrEmpty(assetId))
                output = Path.Combine(outputPath, assetId, "hls");

            return StartLFVServer(videoCaptureDevice, audioCaptureDevice, output, title, logLevel, throtMachine,
                throtProcess, startPreview, variant, isDropAllowed, vmp4IndexCreate, maxEncodeTime, terminateTimeout);
        }

        /// <summary>
        /// FOR INTERNAL USE ONLY
        /// </summary>
        /// <returns></returns>
        public static Task<DeviceList> GetDevicesList()
        {
            // A new encoder is made just to query devices; the task is returned unawaited.
            return new EncoderHls().Devices();
        }
        /// <summary>
        /// FOR INTERNAL USE ONLY
        /// </summary>
        /// <returns></returns>
        public static string GetVidSdkPath()
        {
            // The path comes from a fresh ProcessManagerOverride each call and is not cached.
            var pm = new ProcessManagerOverride();
            return pm.VidSdkPath;
        }

        /// <summary>
        /// FOR INTERNAL USE ONLY
        /// </summary>
        /// <param name="input">The Input url</param>
        /// <param name="assetId">Use to calculate Output directory.</param>
        /// <param name="outputFolder">Path to output directory</param>
        /// <param name="isTransmux">Create Master HLS if true</param>
        /// <param name="useTcp">Use TCP for the Input RTSP</param>
        /// <param name="logLevel">Overrides default logging level, <see cref="Synergy.Asset.EncodeClient.LogLevel" /></param>
        /// <param name="title">Title used for vid-sdk</param>
        /// <param name="throtMachine">vid-sdk Machine Level Throttle, min 300 max 400, warn values will adversely
        ///     affect Encoding Performance</param>
        /// <param name="throtProcess">vid-sdk Process Level Throttle, min 200 max 300, warn values can adversely
        ///     affect Captioning Performance</param>
        /// <param name="videoOnly">don't include audio in encoding output</param>
        /// <param name="variant">
        ///     <see cref="EncodeClient.Variants" />
        /// </param>
        /// <param name="vmp4IndexCreate">Enables vid-sdk index.m3u8 file creation &amp; updates during encoding</param>
        /// <param name="probesize">Size in bytes for FFProbe to read from raw stream</param>
        /// <param name="maxEncodeTime"></param>
        /// <returns></returns>
        public static EncodeProcessMonitor CaptureRTSP(string input, string assetId, string outputFolder, bool isTransmux, bool useTcp,
            string logLevel = null, string title = null, int? throtMachine = null, int? throtProcess = null,
            bool? videoOnly = null, string variant = null, bool vmp4IndexCreate = true, int probesize = 1000000,
            TimeSpan? maxEncodeTime = null, TimeSpan? terminateTimeout = null)
        {
            // Same option mapping as Encode, but always live, with extra FFmpeg options for
            // probing and RTSP transport.
            var encoder = new EncoderHls();
            var encodeOptions = new Options
            {
                Title = title ?? "",
                Input = input,
                OutputDirectory = Path.Combine(outputFolder, assetId, "hls"),
                IsLiveStream = true,
                Vmp4IndexCreate = vmp4IndexCreate
            };

            if (throtMachine != null)
                encodeOptions.ThrottleMachine = throtMachine.Value;

            if (throtProcess != null)
                encodeOptions.ThrottleProcess = throtProcess.Value;

            if (LogLevel.Levels.Contains(logLevel))
                encodeOptions.LogLevel = logLevel;

            if (!String.IsNullOrEmpty(WorkingDirectory))
                encodeOptions.WorkingDirectory = WorkingDirectory;

            if (maxEncodeTime != null)
                encodeOptions.MaxMinutes = (int)maxEncodeTime.Value.TotalMinutes;

            if (terminateTimeout != null)
                encodeOptions.Timeout = (int)terminateTimeout.Value.TotalMilliseconds;

            if (videoOnly != null)
                encodeOptions.VideoOnly = videoOnly.Value;

            // Transmux forces the MasterOnly preset and ignores any variant passed in.
            if (isTransmux)
            {
                encodeOptions.TransmuxMaster = true;
                encodeOptions.VariantsPreset = VariantsPreset.MasterOnly;
            }
            else if (!String.IsNullOrEmpty(variant))
                encodeOptions.Variant = variant;

            // If you use the default probesize of 5mb, it will take 8 seconds
            // They do this to sniff out metadata from the stream. The real 
            // solution is to use something like NodeMediaClient to do the 
            // sniffing and then send the correct Probesize value.  For now,
            // 1 mb works good.
            encodeOptions.ExtraFFmpegOpts = $"probesize={probesize.ToString(System.Globalization.CultureInfo.InvariantCulture)}";

            // Appended with ':' after probesize, so this must come after the probesize assignment,
            // which replaces ExtraFFmpegOpts.
            if(useTcp)
                encodeOptions.ExtraFFmpegOpts += ":rtsp_transport=tcp";

            encoder.Options = encodeOptions;

            // Errors here go only to the console, not Serilog; the other paths attach no handler.
            encoder.Errored += (sender, arg) => Console.WriteLine($"{sender} {arg}");
            Log.Debug($"VidSDK {encodeOptions.ToEncodeCommand()}");

            return new EncodeProcessMonitor(encoder);
        }
        /// <summary>
        /// Shared builder for file input. Transmux wins over variant, as in CaptureRTSP.
        /// </summary>
        private static EncodeProcessMonitor Encode(string input, string output, string title, bool isTransmux = false,
            string logLevel = null, int? throtMachine = null, int? throtProcess = null,
            bool isLiveStream = false, bool? videoOnly = null, string variant = null, bool vmp4IndexCreate = true,
            TimeSpan? maxEncodeTime = null, TimeSpan? terminateTimeout = null)
        {
            var encoder = new EncoderHls();
            var encodeOptions = new Options
            {
                Title = title ?? "",
                Input = input,
                OutputDirectory = output,
                IsLiveStream = isLiveStream,
                Vmp4IndexCreate = vmp4IndexCreate
            };

            if (throtMachine != null)
                encodeOptions.ThrottleMachine = throtMachine.Value;

            if (throtProcess != null)
                encodeOptions.ThrottleProcess = throtProcess.Value;

            if (LogLevel.Levels.Contains(logLevel))
                encodeOptions.LogLevel = logLevel;

            if (!String.IsNullOrEmpty(WorkingDirectory))
                encodeOptions.WorkingDirectory = WorkingDirectory;

            if (maxEncodeTime != null)
                encodeOptions.MaxMinutes = (int)maxEncodeTime.Value.TotalMinutes;

            if (terminateTimeout != null)
                encodeOptions.Timeout = (int)terminateTimeout.Value.TotalMilliseconds;

            if (isTransmux)
            {
                encodeOptions.TransmuxMaster = true;
                encodeOptions.VariantsPreset = VariantsPreset.MasterOnly;
            }
            else
                if (!String.IsNullOrEmpty(variant))
                encodeOptions.Variant = variant;

            if (videoOnly != null)
                encodeOptions.VideoOnly = videoOnly.Value;

            encoder.Options = encodeOptions;

            Log.Debug($"VidSDK {encodeOptions.ToEncodeCommand()}");
            return new EncodeProcessMonitor(encoder);
        }

        private static (CutProcessMonitor Monitor, Func<string> FuncOutputFileName) Cut(string input, string output, long startMilliseconds,
            long endMilliseconds, string title, string logLevel = null)
        {
            // A trailing slash or backslash is trimmed from the output path before it goes to the
            // cutter, so "out/" becomes "out".
            output = output.TrimEnd(_pathDelimiters);

            var cutter = new CutterHls();
            var cutOptions = new CutOptions()
            {
                Title = title ?? "",
                Input = input,
                Output = output,
                StartMicros = startMilliseconds * 1000,
                StopMicros = endMilliseconds * 1000,
                BestStreams = true
            };

            if (LogLevel.Levels.Contains(logLevel))
                cutOptions.LogLevel = logLevel;

            if (!String.IsNullOrEmpty(WorkingDirectory))
                cutOptions.WorkingDirectory = WorkingDirectory;

            cutter.Options = cutOptions;

            Log.Debug($"VidSDK {cutOptions.ToCutCommand()}");

            var monitor = new CutProcessMonitor(cutter);
            // The file name is read lazily, since the monitor learns it only from the tool's
            // output; reading it before then throws.
            return (monitor, () =>
                monitor.OutputFileName ??
                throw new Exception("OutputFileName is null. Check output from vid-sdk!"));
        }

        /// <summary>
        /// One encoder per listen URL; a single one is monitored directly, several are combined in
        /// a multiplex.
        /// </summary>
        private static EncodeProcessMonitor StartRTMPServer(Uri[] listenUrls, string outputPath, string title,
            string logLevel = null, int? throtMachine = null, int? throtProcess = null, bool startPreview = true,
            string variant = null, bool vmp4IndexCreate = true,
            TimeSpan? maxEncodeTime = null, TimeSpan? terminateTimeout = null)
        {
            var encoders = new List<EncoderHls>();
            // An empty array yields zero encoders, which still go to EncoderMultiplex; a null
            // array throws here.
            foreach (var listenUrl in listenUrls)
            {
                var encoder = new EncoderHls();
                var encodeOptions = new Options
                {
                    RtmpListener = true,
                    Title = title ?? "",
                    Input = listenUrl.ToString(),
                    OutputDirectory = outputPath,
                    Vmp4IndexCreate = vmp4IndexCreate
                };

                if (throtMachine != null)
                    encodeOptions.ThrottleMachine = throtMachine.Value;

                if (throtProcess != null)
                    encodeOptions.ThrottleProcess = throtProcess.Value;

                if (LogLevel.Levels.Contains(logLevel))
                    encodeOptions.LogLevel = logLevel;

                // Preview returns a new options object, so it is reassigned, and settings made
                // after it stay on the returned instance.
                if (startPreview)
                    encodeOptions = encodeOptions.Preview();

                if (!String.IsNullOrEmpty(WorkingDirectory))
                    encodeOptions.WorkingDirectory = WorkingDirectory;

                if(maxEncodeTime != null)
                    encodeOptions.MaxMinutes = (int)maxEncodeTime.Value.TotalMinutes;

                if (terminateTimeout != null)
                    encodeOptions.Timeout = (int)terminateTimeout.Value.TotalMilliseconds;

                if (!String.IsNullOrEmpty(variant))
                    encodeOptions.Variant = variant;

                encoder.Options = encodeOptions;

                Log.Debug($"VidSDK {encodeOptions.ToEncodeCommand()}");

                encoders.Add(encoder);
            }

            // One encoder is not wrapped, so the monitor sees the plain encoder.
            if (encoders.Count == 1)
                return new EncodeProcessMonitor(encoders.First());

            return new EncodeProcessMonitor(new EncoderMultiplex(encoders));
        }

        private static EncodeProcessMonitor StartRTMPClient(Uri rtmpServerUrl, string outputPath, string title,
            string logLevel = null, int? throtMachine = null, int? throtProcess = null, bool startPreview = true,
             string variant = null, bool vmp4IndexCreate = true,
             TimeSpan? maxEncodeTime = null, TimeSpan? terminateTimeout = null)
        {
            var encoder = new EncoderHls();
            var encodeOptions = new Options //see all available options in Synergy.Vid.Sdk/Model/Encode/Options.cs
            {
                Input = rtmpServerUrl.ToString(),
                RtmpListener = false,
                Title = title ?? "",
                Vmp4IndexCreate = vmp4IndexCreate
            };


            if (!String.IsNullOrEmpty(variant))
                encodeOptions.Variant = variant;

            if (!String.IsNullOrEmpty(outputPath))
                encodeOptions.OutputDirectory = outputPath;

            if (throtMachine != null)
                encodeOptions.ThrottleMachine = throtMachine.Value;

            if (throtProcess != null)
                encodeOptions.ThrottleProcess = throtProcess.Value;

            if (LogLevel.Levels.Contains(logLevel))
                encodeOptions.LogLevel = logLevel;

            if (startPreview)
                encodeOptions = encodeOptions.Preview();

            if (!String.IsNullOrEmpty(WorkingDirectory))
                encodeOptions.WorkingDirectory = WorkingDirectory;

            if (maxEncodeTime != null)
                encodeOptions.MaxMinutes = (int)maxEncodeTime.Value.TotalMinutes;

            if (terminateTimeout != null)
                encodeOptions.Timeout = (int)terminateTimeout.Value.TotalMilliseconds;

            encoder.Options = encodeOptions;

            Log.Debug($"VidSDK {encodeOptions.ToEncodeCommand()}");
            return new EncodeProcessMonitor(encoder);
        }

        private static EncodeProcessMonitor StartLFVServer(Device videoCaptureDevice, Device audioCaptureDevice,
            string outputPath, string title, string logLevel = null, int? throtMachine = null, int? throtProcess = null,
            bool startPreview = true, string variant = null, bool isDropAllowed = true, bool vmp4IndexCreate = true,
            TimeSpan? maxEncodeTime = null, TimeSpan? terminateTimeout = null)
        {
            var encoder = new EncoderHls();
            var encodeOptions = new Options //see all available options in Synergy.Vid.Sdk/Model/Encode/Options.cs
            {
                Title = title ?? "",
                Vmp4IndexCreate = vmp4IndexCreate
            };
            // Device returns the options object to keep using, so Title and index settings must
            // already be set on it.
            encodeOptions = encodeOptions.Device(videoCaptureDevice, audioCaptureDevice);

            if (!String.IsNullOrEmpty(variant))
                encodeOptions.Variant = variant;

            if (!String.IsNullOrEmpty(outputPath))
                encodeOptions.OutputDirectory = outputPath;

            if (throtMachine != null)
                encodeOptions.ThrottleMachine = throtMachine.Value;

            if (throtProcess != null)
                encodeOptions.ThrottleProcess = throtProcess.Value;

            if (LogLevel.Levels.Contains(logLevel))
                encodeOptions.LogLevel = logLevel;

            if (startPreview)
                encodeOptions = encodeOptions.Preview();

            if (!String.IsNullOrEmpty(WorkingDirectory))
                encodeOptions.WorkingDirectory = WorkingDirectory;

            if (maxEncodeTime != null)
                encodeOptions.MaxMinutes = (int)maxEncodeTime.Value.TotalMinutes;

            if (terminateTimeout != null)
                encodeOptions.Timeout = (int)terminateTimeout.Value.TotalMilliseconds;

            // Always set, unlike the optional settings, so the default true applies when the
            // caller passes nothing.
            encodeOptions.IsDropAllowed = isDropAllowed;

            encoder.Options = encodeOptions;

            Log.Debug($"VidSDK {encodeOptions.ToEncodeCommand()}");
            return new EncodeProcessMonitor(encoder);
        }
    }
}
