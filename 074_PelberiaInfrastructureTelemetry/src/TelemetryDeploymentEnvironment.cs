/*
 * Maps the web client base address to an environment name: "staging" when it contains "-stage" in
 * any letter case, otherwise "production", including for null or empty input.
 */
using System;

namespace Pelberia.Infrastructure.Telemetry;

public static class TelemetryDeploymentEnvironment
{
    public static string MapFromSynergyWebClientBaseAddress(string synergyWebClientBaseAddress)
    {
        if (!string.IsNullOrEmpty(synergyWebClientBaseAddress) &&
            synergyWebClientBaseAddress.Contains("-stage", StringComparison.OrdinalIgnoreCase))
        {
            return "staging";
        }

        return "production";
    }
}
