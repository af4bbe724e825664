/*
 * Holds the app's settings. Fixed values are read through GetAppSetting, and user choices are
 * persisted through the base Get and Set. User-changeable values are loaded lazily into nullable
 * or empty backing fields. Their setters skip unchanged values, store the new value and raise
 * PropertyChanged. Folder paths are built from the app data directory and the release type. One
 * class implements the configuration, video, local storage and offline interfaces; three of the
 * offline sync flags throw InvalidOperationException on both get and set.
 */
using System.IO;
using ReactiveUI;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Data.Offline;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Video.Configuration;

namespace Pelberia.Baseball.Configuration;

public class ConfigurationProvider : ConfigurationProviderBase, IConfigurationProvider, IVideoConfigurationProvider, ILocalStorage, IOfflineConfiguration
{
    #region Private Fields

    private const string SavedReportsFolderName = "SavedReports";
    /// <summary>
    /// A null or empty backing field means "not loaded yet"; the matching getter then reads the
    /// stored value or its default.
    /// </summary>
    private string _pdfDocumentsFolder;
    private string _csvDocumentsFolder;
    private readonly AppVideoSettings _videoSettings;
    private bool? _clearVideoCacheOnClose;
    private string _videoCacheFolder;
    private VideoQuality? _defaultVideoQuality;
    #endregion Private Fields

    #region Public Constructors

    /// <summary>
    /// The public constructor passes an empty exe path to the base.
    /// </summary>
    public ConfigurationProvider()
        : this(string.Empty)
    { }

    #endregion Public Constructors

    #region Private Properties

    private string DefaultPdfDocumentsFolder { get; } = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

    private string DefaultCsvDocumentsFolder { get; } = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

    public string ReleaseType { get; } = AppVersion.Current.ReleaseType;

    /// <summary>
    /// For example, &lt;appdata&gt;/&lt;assembly name with release type&gt;/SavedReports.
    /// </summary>
    public string SavedReportsNotificationFolder { get; } = Path.Combine(GetLogsAndConfigBaseFolder(AppVersion.Current.ReleaseType), SavedReportsFolderName);

    private string DefaultVideoCacheFolder { get; } = Path.Combine(_appDataDirectory, "VideoCache");

    #endregion Private Properties


    internal ConfigurationProvider(string exePath) : base(exePath)
    {
        // Video settings are looked up by environment folder name, and a default is used when none
        // are found.
        _videoSettings = AppVideoSettings.GetOrDefault(EnvironmentFolderName);
    }

    #region Public Properties

    public string AuthorityUrl => GetAppSetting("IdentityServerAuthorityUrl");

    public bool ForceAttachDevTools
    {
        get
        {
            // True only when the setting parses as "true" in any case; a missing or invalid value
            // gives false.
            return bool.TryParse(GetAppSetting(nameof(ForceAttachDevTools)), out bool force) && force;
        }
    }

    public string PdfDocumentsFolder
    {
        get
        {
            // An empty string also counts as unset, so assigning "" makes the next get reload the
            // stored value or the Desktop default.
            if (string.IsNullOrEmpty(_pdfDocumentsFolder))
            {
                _pdfDocumentsFolder = Get(DefaultPdfDocumentsFolder);
            }
            return _pdfDocumentsFolder;
        }
        set
        {
            // Returning early on an equal value avoids a redundant store and a redundant change
            // notification.
            if (value == _pdfDocumentsFolder) return;
            _pdfDocumentsFolder = value;
            Set(_pdfDocumentsFolder);
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Follows the same lazy-load and store-on-change pattern as PdfDocumentsFolder.
    /// </summary>
    public string CsvDocumentsFolder
    {
        get
        {
            if (string.IsNullOrEmpty(_csvDocumentsFolder))
            {
                _csvDocumentsFolder = Get(DefaultCsvDocumentsFolder);
            }
            return _csvDocumentsFolder;
        }
        set
        {
            if (value == _csvDocumentsFolder) return;
            _csvDocumentsFolder = value;
            Set(_csvDocumentsFolder);
            this.RaisePropertyChanged();
        }
    }

    public DataMode DataMode { get; set; }

    public string DownloadEditorUrl => GetAppSetting(nameof(DownloadEditorUrl));

    public override string CurrentAppVersion
    {
        get
        {
            return AppVersion.Current.AsVersion.ToString();
        }
    }

    public string EditorUriScheme => GetAppSetting(nameof(EditorUriScheme));

    public TimeSpan CacheReportsFor
    {
        get
        {
            // A missing or non-numeric CacheReportsMinutes gives 2 minutes; "15" gives a 15-minute
            // TimeSpan.
            if (!int.TryParse(GetAppSetting("CacheReportsMinutes"), out int reportsCacheMinutes))
            {
                reportsCacheMinutes = 2;
            }
            return TimeSpan.FromMinutes(reportsCacheMinutes);
        }
    }

    /// <summary>
    /// Exposes the static LogsFolder through the interface.
    /// </summary>
    string IConfigurationProvider.LogsFolder => LogsFolder;

    /// <summary>
    /// Combines the app data directory with the assembly name for the given release type; the
    /// Config and Logs folders are built under it.
    /// </summary>
    public static string GetLogsAndConfigBaseFolder(string releaseType) => Path.Combine(_appDataDirectory, AppVersion.GetAssemblyNameWithReleaseType(releaseType));
    public static string GetConfigFolder(string releaseType) => Path.Combine(GetLogsAndConfigBaseFolder(releaseType), "Config");

    bool IOfflineConfiguration.OfflineSyncCompletedGames { get => throw new InvalidOperationException(); set => throw new InvalidOperationException(); }

    bool IOfflineConfiguration.OfflineSyncCompletedPracticeSessions { get => throw new InvalidOperationException(); set => throw new InvalidOperationException(); }

    bool IOfflineConfiguration.OfflineSyncAtStartup { get => throw new InvalidOperationException(); set => throw new InvalidOperationException(); }
    /// <summary>
    /// Always true, so the app may start without a connection.
    /// </summary>
    bool IOfflineConfiguration.CanStartOffline => true;

    #endregion Public Properties

    public string AssetUri => GetAppSetting(nameof(AssetUri));

    public string VideoCacheFolder
    {
        get
        {
            if (string.IsNullOrEmpty(_videoCacheFolder))
            {
                _videoCacheFolder = Get(DefaultVideoCacheFolder);
            }
            return _videoCacheFolder;
        }
        set
        {
            if (value == _videoCacheFolder) return;
            _videoCacheFolder = value;
            Set(_videoCacheFolder);
            this.RaisePropertyChanged();
        }
    }

    public VideoQuality DefaultVideoQuality
    {
        get
        {
            if (_defaultVideoQuality is null)
            {
                // The user's stored choice wins. Next comes the app setting, parsed without regard
                // to case, and Medium is used when neither gives a value.
                _defaultVideoQuality = Get<VideoQuality?>(null);
                if (_defaultVideoQuality is null)
                {
                    _defaultVideoQuality = Enum.TryParse(GetAppSetting(nameof(DefaultVideoQuality)), true, out VideoQuality q) ? q : VideoQuality.Medium;
                }
            }
            return _defaultVideoQuality.Value;
        }
        set
        {
            // Compared with the nullable field, so the first assignment before any get always
            // stores the value. This setter raises no PropertyChanged.
            if (value == _defaultVideoQuality) return;
            _defaultVideoQuality = value;
            Set(_defaultVideoQuality);
        }
    }

    public bool ClearVideoCacheOnClose
    {
        get
        {
            if (_clearVideoCacheOnClose is null)
            {
                // Defaults to false when nothing is stored.
                _clearVideoCacheOnClose = Get(false);
            }
            return _clearVideoCacheOnClose.Value;
        }
        set
        {
            if (value == _clearVideoCacheOnClose) return;
            _clearVideoCacheOnClose = value;
            Set(_clearVideoCacheOnClose);
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Read on every access with no caching, parsed without regard to case, and falls back to
    /// UntilNextEvent.
    /// </summary>
    public VideoAssetType DefaultVideoAssetType => Enum.TryParse(GetAppSetting(nameof(DefaultVideoAssetType)), true, out VideoAssetType assetType) ? assetType : VideoAssetType.UntilNextEvent;

    /// <summary>
    /// Reads the import encode folder from the video settings loaded in the constructor. Assigning
    /// the current value is a no-op, and any other value throws.
    /// </summary>
    public string EncodeFolder { get => _videoSettings.ImportEncodeFolder;
        set
        {
            if (value == _videoSettings.ImportEncodeFolder)
                return;
            throw new InvalidOperationException("Only Team Logger can change encode folder.");
        }
    }

    /// <summary>
    /// Computed once, when the type is first used, from the current release type.
    /// </summary>
    public static string LogsFolder { get; } = Path.Combine(GetLogsAndConfigBaseFolder(AppVersion.Current.ReleaseType), "Logs");
    /// <summary>
    /// Explicit interface members forward to the base storage; key may be null.
    /// </summary>
    T ILocalStorage.Get<T>(T defaultValue = default, string key = null)
    {
        return base.Get(defaultValue, key);
    }

    void ILocalStorage.Set<T>(T value, string key = null)
    {
        base.Set(value, key);
    }

    string IOfflineConfiguration.AppOfflineStateFolder => AppOfflineStateFolder;
    bool IOfflineConfiguration.IsProduction => IsProduction;
}
