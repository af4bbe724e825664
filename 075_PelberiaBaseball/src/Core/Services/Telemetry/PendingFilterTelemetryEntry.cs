/*
 * Holds one filter telemetry event that has not been sent yet. It has a required data filter mode
 * and activity name, plus an optional description, action context, filter action and a flag.
 */
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Core.Services.Telemetry;

namespace Pelberia.Baseball.Core.Services.Telemetry;

public sealed class PendingFilterTelemetryEntry
{
    public required DataFilterMode Mode { get; init; }

    public required string ActivityName { get; init; }

    public string Description { get; init; }

    public string ActionContext { get; init; }

    public string FilterAction { get; init; }

    public bool UseFilterNameAction { get; init; }
}
