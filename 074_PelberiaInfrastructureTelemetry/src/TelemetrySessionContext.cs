/*
 * Keeps a random GUID string as the service instance id; RegenerateServiceInstanceId swaps in a
 * new one and does not keep the old value.
 */
using System;

namespace Pelberia.Infrastructure.Telemetry;

/// <summary>
/// Holds per-application-session telemetry resource attributes.
/// </summary>
public sealed class TelemetrySessionContext
{
    private string _serviceInstanceId = Guid.NewGuid().ToString();

    public string ServiceInstanceId => _serviceInstanceId;

    public void RegenerateServiceInstanceId()
    {
        _serviceInstanceId = Guid.NewGuid().ToString();
    }
}
