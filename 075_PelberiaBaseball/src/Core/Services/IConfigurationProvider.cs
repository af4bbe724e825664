using System;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Video.Configuration;

namespace Pelberia.Baseball.Core.Services;

/// <summary>
/// Provies configuration mostly for client application but also for controlled libraries.
/// It encapsules appsettings. The usage of global static configuration should be minimixed to this class.
/// </summary>
public interface IConfigurationProvider : IConfigurationProviderBase, IVideoConfigurationProvider {

   /// <summary>
   /// DataMode, the video defaults and the two document folders are the only members that can be
   /// set through this interface; everything else is read-only.
   /// </summary>
   DataMode DataMode { get; set; }

   /// <summary>
   /// Shortcut to urls from IServerConfiguration
   /// </summary>
   string AuthorityUrl { get; }

   /// <summary>
   /// Default selected video quality for opening mp4s
   /// </summary>
   VideoQuality DefaultVideoQuality { get; set; }

   /// <summary>
   /// Indicator whether video cache should be cleared on account click
   /// </summary>
   bool ClearVideoCacheOnClose { get; set; }

   /// <summary>
   /// Gets default video asset type to load
   /// </summary>
   VideoAssetType DefaultVideoAssetType { get; }

   /// <summary>
   /// The PDF and CSV destinations are kept separately, so changing one leaves the other as it was.
   /// </summary>
   string PdfDocumentsFolder { get; set; }
   string CsvDocumentsFolder { get; set; }
   string EditorUriScheme { get; }

   /// <summary>
   /// Enabling DevTools for admin accounts even if it's not attached
   /// </summary>
   bool ForceAttachDevTools { get; }
   
   /// <summary>
   /// Time in which the reports are cached and retrieved afterwards when user navigates to reports again
   /// </summary>
   TimeSpan CacheReportsFor { get; }

   /// <summary>
   /// Shortcut to Editor download url from IClientConfiguration
   /// </summary>
   string DownloadEditorUrl { get; }
   
   /// <summary>
   /// Shortcut to CurrentAppVersion from IClientConfiguration
   /// </summary>
   string CurrentAppVersion { get; }
   /// <summary>
   /// Read-only like the other paths here, so it can only be changed through the underlying
   /// configuration.
   /// </summary>
   string LogsFolder { get; }
   
   /// <summary>
   /// Current configured release type for the client application for telemetry logging
   /// </summary>
   string ReleaseType { get; }

   /// <summary>
   /// Application folder used to notify that reports should be saved to a specific location.
   /// </summary>
   string SavedReportsNotificationFolder { get; }
}
