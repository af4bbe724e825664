/*
 * Connects the app to OpenTelemetry-based telemetry, and both entry points do nothing while
 * TelemetrySettings reports telemetry off. Initialize resolves configuration, authentication and
 * user services from the app container. It builds app, user and view context providers and hands
 * them, with endpoints derived from the server base address, to OpenTelemetrySetup. It then
 * measures video-cache disk usage on a background task and logs app start once. StopAndFlush takes
 * a final disk reading, flushes the client and clears the static state, so the two can run again
 * as a new cycle.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Security;
using Pelberia.Baseball.Video;
using Pelberia.Data;
using Pelberia.Infrastructure.Telemetry;
using IConfigurationProvider = Pelberia.Baseball.Core.Services.IConfigurationProvider;
using IUserContext = Pelberia.Baseball.Data.Offline.IUserContext;

namespace Pelberia.Baseball.Bootstrapper;

internal static class BaseballTelemetry
{
    internal static bool IsTelemetryEnabled
    {
        get => TelemetrySettings.IsTelemetryEnabled;
        set => TelemetrySettings.IsTelemetryEnabled = value;
    }
    /// <summary>
    /// Created once per process, so the same instance and its ServiceInstanceId go to
    /// TelemetryAuthEvents and into the OpenTelemetry options on every Initialize.
    /// </summary>
    private static readonly TelemetrySessionContext SessionContext = new();

    private static IAppContextProvider? _appContextProvider;
    private static IUserContextProvider? _userContextProvider;
    private static IViewContextProvider? _viewContextProvider;
    /// <summary>
    /// Read by RefreshDiskUsage; a null or blank value skips disk measurement, which is the state
    /// before Initialize and after StopAndFlush.
    /// </summary>
    private static string? _videoCacheFolder;

    private static bool _isInitialized;
    /// <summary>
    /// Keeps LogAppStart to at most one call per Initialize/StopAndFlush cycle; both methods reset
    /// it to false.
    /// </summary>
    private static bool _appStartLogged;

    internal static void Initialize(bool isBaseball)
    {
        if (!IsTelemetryEnabled)
            return;

        var configurationProvider = AppContainer.Current.GetInstance<IConfigurationProvider>();
        var authService = AppContainer.Current.GetInstance<IBaseballAuthenticationService>();
        var userContext = AppContainer.Current.GetInstance<IUserContext>();

        var osVersion = AppBootstrapperBase.GetOSVersion();
        var serviceName = isBaseball ? "baseball-client" : "softball-client";
        var serviceNamespace = isBaseball ? "baseball" : "softball";
        // The app settings entry wins, and the configuration provider value is used only when that
        // key is absent. The result drives both the deployment environment and the logs and
        // telemetry endpoints.
        var pelberiaServerBase = System.Configuration.ConfigurationManager.AppSettings["SynergyWebClientBaseAddress"]
                                ?? configurationProvider.SynergyWebClientBaseAddress;

        _appContextProvider = CreateAppContextProvider(osVersion, userContext, authService);

        _userContextProvider = CreateUserContextProvider(userContext, configurationProvider);

        _viewContextProvider = CreateViewContextProvider();

        _videoCacheFolder = configurationProvider.VideoCacheFolder;

        // Auth events get the shared session context and a callback that re-measures disk usage on
        // the thread pool; the callback's task is returned to the caller, not awaited here.
        TelemetryAuthEvents.Configure(
            SessionContext,
            () => RefreshDiskUsageAsync());

        OpenTelemetrySetup.Initialize(new OpenTelemetryOptions
        {
            ServiceName = serviceName,
            ServiceNamespace = serviceNamespace,
            DeploymentEnvironment = TelemetryDeploymentEnvironment.MapFromSynergyWebClientBaseAddress(pelberiaServerBase),
            ServiceInstanceId = SessionContext.ServiceInstanceId,

            TelemetryVersion = AppVersion.Current.AsVersion.ToString(),
            LogsEndpoint = TelemetryEndpointBuilder.BuildV1Endpoint(pelberiaServerBase, "logs"),
            LocalStoragePath = Path.Combine(
                ConfigurationProvider.LogsFolder,
                "telemetry"),
            TelemetryBaseUri = TelemetryEndpointBuilder.BuildTelemetryBaseUri(pelberiaServerBase),
            AccessTokenProvider = () => authService.AccessToken,
            AppContextProvider = _appContextProvider,
            UserContextProvider = _userContextProvider,
            ViewContextProvider = _viewContextProvider
        });

        // Both flags are set before the background refresh starts, so that task sees
        // _isInitialized as true and can log app start.
        _isInitialized = true;
        _appStartLogged = false;

        // Fire-and-forget: Initialize returns before the disk reading and LogAppStart finish, and
        // disk failures are only logged inside RefreshDiskUsage.
        _ = RefreshDiskUsageAsync(true);
    }

    internal static void StopAndFlush()
    {
        if (!IsTelemetryEnabled || !_isInitialized)
            return;

        // Runs synchronously while _videoCacheFolder is still set; after the fields are cleared
        // below, the reading would be skipped.
        RefreshDiskUsage();

        OpenTelemetryClient.Instance.StopAndFlush();

        TelemetrySystemDiskContext.Clear();

        _appContextProvider = null;
        _userContextProvider = null;
        _viewContextProvider = null;
        _videoCacheFolder = null;

        // Resetting both flags lets a later Initialize begin a fresh cycle that logs app start
        // again.
        _isInitialized = false;
        _appStartLogged = false;
    }

    private static Task RefreshDiskUsageAsync(bool logAppStart = false)
    {
        // Task.Run moves the blocking GetResult inside RefreshDiskUsage onto the thread pool, so
        // callers of this overload are not held up.
        return Task.Run(() => RefreshDiskUsage(logAppStart));
    }

    private static void RefreshDiskUsage(bool logAppStart = false)
    {
        if (!string.IsNullOrWhiteSpace(_videoCacheFolder))
        {
            try
            {
                var diskUsage = FileUtils.GetVideoCacheDiskUsageGbAsync(_videoCacheFolder)
                                         .GetAwaiter()
                                         .GetResult();
                TelemetrySystemDiskContext.Update(diskUsage.videoCacheGb, diskUsage.freeDiskGb);
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Failed to capture disk usage for telemetry.");
            }
        }

        // Only the refresh started by Initialize passes true. If StopAndFlush has already run by
        // then, _isInitialized is false and no app start is logged.
        if (logAppStart && _isInitialized && !_appStartLogged)
        {
            OpenTelemetryClient.Instance.LogAppStart();
            _appStartLogged = true;
        }
    }

    private static AppContextProvider CreateAppContextProvider(
        AppBootstrapperBase.OSVersion osVersion,
        IUserContext userContext,
        IBaseballAuthenticationService authService)
    {
        // Screen, install-type and offline values are passed as delegates, not as values read now.
        // OS name and version fall back from OSName and OSVer to Name and Version when null, and a
        // null ReleaseType stays null.
        return new AppContextProvider(
            osType: MapOsType(),
            osName: osVersion.OSName ?? osVersion.Name,
            osVersion: osVersion.OSVer ?? osVersion.Version,
            hostArch: osVersion.Arch,
            appVersion: AppVersion.Current.AsVersion.ToString(),
            appEnvironment: AppVersion.Current.ReleaseType?.ToLowerInvariant(),
            appMachineId: Environment.MachineName,
            screenResolution: TelemetryScreenInfo.GetPrimaryScreenResolution,
            screenRenderScale: TelemetryScreenInfo.GetRenderScale,
            installType: InstallTypeHelper.Get,
            offlineStatus: () => TelemetryOfflineStatus.Map(authService.Offline));
    }

    /// <summary>
    /// Platforms are checked in the order Windows, macOS, Linux. macOS is reported as "darwin" and
    /// any other platform as "unknown".
    /// </summary>
    private static string MapOsType()
    {
        if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
            return "windows";
        if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX))
            return "darwin";
        if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux))
            return "linux";
        return "unknown";
    }

    private static UserContextProvider CreateUserContextProvider(
        IUserContext userContext,
        IConfigurationProvider config)
    {
        // The closure captures both services, so each snapshot reads userContext.Current at that
        // moment rather than the profile present at Initialize.
        return new UserContextProvider(() => CreateUserContextSnapshot(userContext, config));
    }

    private static ViewContextProvider CreateViewContextProvider()
    {
        return new ViewContextProvider(() => TelemetryViewContext.Current);
    }

    private static TelemetryUserContextSnapshot CreateUserContextSnapshot(
        IUserContext userContext,
        IConfigurationProvider config)
    {
        // With no current profile every user field is null, yet UserSportCurrent is still set from
        // config.IsBaseball; for example, false gives "softball".
        var profile = userContext.Current;
        return new TelemetryUserContextSnapshot
        {
            UserId = profile?.UserId,
            UserLeagueName = profile?.LeagueName,
            UserLeagueId = profile?.LeagueId,
            UserConferenceName = profile?.ConferenceName,
            UserConferenceId = profile?.ConferenceId,
            UserDivisionName = profile?.DivisionName,
            UserDivisionId = profile?.DivisionId,
            UserTeamName = profile?.TeamName,
            UserTeamId = profile?.TeamId,
            UserSportDefault = profile?.DefaultSportName,
            UserSportCurrent = MapCurrentSport(config.IsBaseball)
        };
    }

    private static string MapCurrentSport(bool isBaseball)
    {
        return isBaseball ? "baseball" : "softball";
    }
}
