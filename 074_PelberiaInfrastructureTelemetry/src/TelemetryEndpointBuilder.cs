/*
 * Builds telemetry addresses by putting "telemetry" into the {0} slot of a composite format
 * pattern. The v1 form trims trailing slashes before appending "/v1/{type}", so no double slash
 * appears.
 */
using System;

namespace Pelberia.Infrastructure.Telemetry;

public static class TelemetryEndpointBuilder
{
    public static Uri BuildV1Endpoint(string webClientBaseAddressPattern, string type)
    {
        var baseAddress = string.Format(webClientBaseAddressPattern, "telemetry").TrimEnd('/');
        return new Uri($"{baseAddress}/v1/{type}");
    }

    public static string BuildTelemetryBaseUri(string webClientBaseAddressPattern)
    {
        return string.Format(webClientBaseAddressPattern, "telemetry");
    }
}
