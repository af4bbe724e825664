/*
 * Reports how the app was installed by reading environment variables in order. It returns
 * "clickonce" when ClickOnce_IsNetworkDeployed parses as true, otherwise "velopack" when
 * Velopack_IsInstalled does, otherwise "standalone". A missing or unparsable value counts as
 * false.
 */
using System;

namespace Pelberia.Infrastructure.Telemetry;

public static class InstallTypeHelper
{
	private const string VelopackIsInstalledEnvironmentVariable = "Velopack_IsInstalled";

	public static string Get()
	{
		var clickOnceIsNetworkDeployed = Environment.GetEnvironmentVariable("ClickOnce_IsNetworkDeployed");
		if (bool.TryParse(clickOnceIsNetworkDeployed, out var isNetworkDeployed) && isNetworkDeployed)
		{
			return "clickonce";
		}

		var velopackIsInstalled = Environment.GetEnvironmentVariable(VelopackIsInstalledEnvironmentVariable);
		if (bool.TryParse(velopackIsInstalled, out var isInstalled) && isInstalled)
		{
			return "velopack";
		}

		return "standalone";
	}
}
