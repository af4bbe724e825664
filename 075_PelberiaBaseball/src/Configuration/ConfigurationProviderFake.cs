/*
 * Holds configuration values as plain settable properties, so one object can serve code that asks
 * for either the core configuration provider or the video configuration provider. Nothing is
 * loaded or validated. Each value keeps its initializer or its type default until a caller assigns
 * it, so tests or fake setups set only the values they need.
 */
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Video.Configuration;
using System;
using DataMode = Pelberia.Baseball.Data.DataMode;

namespace Pelberia.Baseball.Configuration
{
	public sealed class ConfigurationProviderFake : ConfigurationProviderBaseFake, Pelberia.Baseball.Core.Services.IConfigurationProvider, IVideoConfigurationProvider
	{
        public VideoQuality DefaultVideoQuality { get; set; }
        public bool ClearVideoCacheOnClose { get; set; }
        /// <summary>
        /// Starts in fake data mode unless a caller changes it.
        /// </summary>
        public DataMode DataMode { get; set; } = DataMode.Fake;
        public VideoAssetType DefaultVideoAssetType { get; set; }
        public string AuthorityUrl { get; set; } = string.Empty;
        /// <summary>
        /// This is the one string property here without an initializer, so it starts as null rather
        /// than an empty string.
        /// </summary>
        public string CsvDocumentsFolder { get; set; }
        public string PdfDocumentsFolder { get; set; } = string.Empty;
        public string EditorUriScheme { get; set; } = string.Empty;
        public bool ForceAttachDevTools { get; set; }
        public string DownloadEditorUrl { get; set; } = string.Empty;
        public string LogsFolder { get; set; } = string.Empty;
        public string ReleaseType { get; set; } = string.Empty;
        public string SavedReportsNotificationFolder { get; set; } = string.Empty;
        public TimeSpan CacheReportsFor { get; set; }
        public string AssetUri { get; set; } = string.Empty;
        public string VideoCacheFolder { get; set; } = string.Empty;
        public string EncodeFolder { get; set; } = string.Empty;
    }
}
