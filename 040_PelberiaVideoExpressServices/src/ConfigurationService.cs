using Serilog.Events;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Interfaces;
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Pelberia.VideoExpress.Services
{
    public class ConfigurationService : IConfigurationService
    {
        /// <summary>
        /// Reads the settings of the application's configuration file (appSettings), each under its
        /// property's name; a setting that is not there takes its default. The work folders are
        /// under the user's documents, in VideoExpress.
        /// </summary>
        public ConfigurationService()
        {
            string Setting(string name, string defaultValue = "") => ConfigurationManager.AppSettings[name] ?? defaultValue;
            int IntSetting(string name, int defaultValue) => Setting(name).TryParseInt() ?? defaultValue;

            AppVersion = Setting(nameof(AppVersion), "Production");
            APILocation = Setting(nameof(APILocation));
            MainAPIPath = Setting(nameof(MainAPIPath));
            VideoExpressAPIPath = Setting(nameof(VideoExpressAPIPath));
            ChunkUploadAPIPath = Setting(nameof(ChunkUploadAPIPath));
            ChunkDownloadAPIPath = Setting(nameof(ChunkDownloadAPIPath));
            VideoExpressClientUrl = Setting(nameof(VideoExpressClientUrl), "http://localhost/");
            UploadClientUrl = Setting(nameof(UploadClientUrl), "http://localhost/");
            UseVideoExpressClient = Setting(nameof(UseVideoExpressClient), "1") == "1";
            TransferSalt = Setting(nameof(TransferSalt));
            TransferKey = Setting(nameof(TransferKey));

            VideoExpressRootDirectory = Setting(nameof(VideoExpressRootDirectory), Path.Combine(MyDocuments, "VideoExpress"));
            VideoExpressUploadDirectory = Setting(nameof(VideoExpressUploadDirectory), Path.Combine(VideoExpressRootDirectory, "Uploads"));
            VideoExpressDownloadDirectory = Setting(nameof(VideoExpressDownloadDirectory), Path.Combine(VideoExpressRootDirectory, "Downloads"));

            UploadChunkTimeout = IntSetting(nameof(UploadChunkTimeout), 120000);
            UploadChunkSize = IntSetting(nameof(UploadChunkSize), 16 * 1024 * 1024);
            UploadMaxThreads = IntSetting(nameof(UploadMaxThreads), 4);
            DownloadChunkSize = IntSetting(nameof(DownloadChunkSize), 8 * 1024 * 1024);
            DownloadWriteSize = IntSetting(nameof(DownloadWriteSize), 1024 * 1024);
            DownloadMaxFiles = IntSetting(nameof(DownloadMaxFiles), 4);
            DownloadMaxThreads = IntSetting(nameof(DownloadMaxThreads), 8);
            DownloadReadTimeout = IntSetting(nameof(DownloadReadTimeout), 60000);
            DownloadResumeChunks = Setting(nameof(DownloadResumeChunks), "1") == "1";
            DownloadResolvedUrlMaxAge = TimeSpan.FromSeconds(IntSetting(nameof(DownloadResolvedUrlMaxAge), 1800));
            UploadSpeedTrackingInterval = TimeSpan.FromSeconds(IntSetting(nameof(UploadSpeedTrackingInterval), 10));
            UploadSpeedUpdateInterval = TimeSpan.FromSeconds(IntSetting(nameof(UploadSpeedUpdateInterval), 1));
            UploadStatusUpdateInterval = TimeSpan.FromSeconds(IntSetting(nameof(UploadStatusUpdateInterval), 5));
            Log = new StringBuilder();
        }

        public string AppVersion { get; }
        public string BuildVersion { get { return Assembly.GetEntryAssembly().GetName().Version.ToString(); } }
        public string BuildAppVersion { get { return BuildVersion + "-" + AppVersion; } }
        public string APILocation { get; }
        public string MainAPIPath { get; }
        public string VideoExpressAPIPath { get; }
        public string ChunkUploadAPIPath { get; }
        public string ChunkDownloadAPIPath { get; set; }
        public string VideoExpressClientUrl { get; }
        public string UploadClientUrl { get; }
        public bool UseVideoExpressClient { get; }
        public string MainAPIUrl { get { return APILocation + MainAPIPath; } }
        public string VideoExpressAPIUrl { get { return APILocation + VideoExpressAPIPath; } }
        public bool StorageHttps { get { return !APILocation.StartsWith("http://"); } }
        public bool UploadComputeHash { get { return ConfigurationManager.AppSettings["ComputeHash"] == "1"; } }
        public bool DownloadComputeHash { get { return ConfigurationManager.AppSettings["ComputeHash"] == "1"; } }
        public string TransferSalt { get; set; }
        public string TransferKey { get; set; }
        public string PreferencesPath { get { return Path.Combine(MyDocuments, "VideoExpress", "userprefs." + AppVersion + ".json"); } }
        public string VideoExpressRootDirectory { get; set; }
        public string VideoExpressUploadDirectory { get; set; }
        public string VideoExpressDownloadDirectory { get; set; }
        public int UploadChunkTimeout { get; }
        public int UploadChunkSize { get; }
        public int UploadMaxThreads { get; }
        public int UploadMaxReaders { get { return ConfigurationManager.AppSettings["UploadMaxReaders"]?.TryParseInt() ?? UploadMaxThreads * 2; } }
        public int DownloadChunkSize { get; }
        public int DownloadWriteSize { get; }
        public int DownloadMaxFiles { get; }
        public int DownloadMaxThreads { get; }
        public int DownloadReadTimeout { get; }
        public bool DownloadResumeChunks { get; }
        public TimeSpan DownloadResolvedUrlMaxAge { get; }
        public TimeSpan UploadSpeedTrackingInterval { get; }
        public TimeSpan UploadSpeedUpdateInterval { get; }
        public TimeSpan UploadStatusUpdateInterval { get; }
        public StringBuilder Log { get; set; }
        public bool LogThreadId { get { return AppVersion == "Local" || AppVersion == "Dev"; } }
        public LogEventLevel? LogstashLogEventLevel { get { return Enum.TryParse<LogEventLevel>(ConfigurationManager.AppSettings["LogstashLogEventLevel"], out var level) ? level : null; } }
        public string LogPath { get { return Path.Combine(VideoExpressRootDirectory, $"log-{AppVersion}-{BuildVersion}.txt"); } }
        public string IdentityServerAuthorityUrl { get { return ConfigurationManager.AppSettings["IdentityServerAuthorityUrl"]; } }
        public string Logstash { get { return ConfigurationManager.AppSettings["Logstash"]; } }
        private static string MyDocuments
        {
            get
            {
                var result = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                    result = Path.Combine(result, "Documents");
                return result;
            }
        }
        internal static bool IsDebugBuild
        {
            get
            {
#if DEBUG
                return true;
#else
                return false;
#endif
            }
        }
    }
}
