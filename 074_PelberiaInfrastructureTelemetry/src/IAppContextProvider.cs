namespace Pelberia.Infrastructure.Telemetry;

/// <summary>
/// Application and host context for telemetry.
/// </summary>
public interface IAppContextProvider
{
	/// <summary>
	/// All values are nullable strings, including flags such as AppOffline and the gigabyte sizes,
	/// so a provider may leave any of them null.
	/// </summary>
	string? OsType { get; }

	string? OsName { get; }

	string? OsVersion { get; }

	string? HostArch { get; }

	string? AppVersion { get; }

	string? AppEnvironment { get; }

	string? AppMachineId { get; }

	string? AppInstallType { get; }

	string? AppScreenResolution { get; }

	string? AppScreenRenderScale { get; }

	string? AppOffline { get; }

	/// <summary>
	/// Local video cache size in gigabytes.
	/// </summary>
	string? SystemVideoCacheGb { get; }

	/// <summary>
	/// Free disk space in gigabytes.
	/// </summary>
	string? SystemFreeDiskGb { get; }
}
