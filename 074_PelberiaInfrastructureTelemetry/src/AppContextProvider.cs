/*
 * Holds the app and host details attached to telemetry. Values that do not change are captured
 * once in the constructor. Install type, screen resolution, render scale and offline status are
 * read through delegates each time their property is read, so they reflect the current state. The
 * two disk figures come straight from the static TelemetrySystemDiskContext.
 */
using System;

namespace Pelberia.Infrastructure.Telemetry;

public sealed class AppContextProvider : IAppContextProvider
{
	private readonly Func<string> _screenResolution;
	private readonly Func<string> _screenRenderScale;
	private readonly Func<string> _installType;
	private readonly Func<string> _offlineStatus;

	public AppContextProvider(
		string osType,
		string osName,
		string osVersion,
		string hostArch,
		string appVersion,
		string appEnvironment,
		string appMachineId,
		Func<string> screenResolution,
		Func<string> screenRenderScale,
		Func<string> installType,
		Func<string> offlineStatus
	)
	{
		OsType = osType;
		OsName = osName;
		OsVersion = osVersion;
		HostArch = hostArch;
		AppVersion = appVersion;
		AppEnvironment = appEnvironment;
		AppMachineId = appMachineId;
		// Only the four delegates are checked, and each throws ArgumentNullException when null.
		// The plain strings above are stored exactly as given, null included.
		_screenResolution = screenResolution ?? throw new ArgumentNullException(nameof(screenResolution));
		_screenRenderScale = screenRenderScale ?? throw new ArgumentNullException(nameof(screenRenderScale));
		_installType = installType ?? throw new ArgumentNullException(nameof(installType));
		_offlineStatus = offlineStatus ?? throw new ArgumentNullException(nameof(offlineStatus));
	}

    public string OsType { get; }
    public string OsName { get; }
    public string OsVersion { get; }
    public string HostArch { get; }
    public string AppVersion { get; }
    public string AppEnvironment { get; }
    public string AppMachineId { get; }
    /// <summary>
    /// Each read calls the delegate again, so that delegate's cost and any exception it throws
    /// appear at the point the property is read.
    /// </summary>
    public string AppInstallType => _installType();
    public string AppScreenResolution => _screenResolution();
    public string AppScreenRenderScale => _screenRenderScale();
    public string AppOffline => _offlineStatus();
	public string SystemVideoCacheGb => TelemetrySystemDiskContext.VideoCacheGb;
	public string SystemFreeDiskGb => TelemetrySystemDiskContext.FreeDiskGb;
}
