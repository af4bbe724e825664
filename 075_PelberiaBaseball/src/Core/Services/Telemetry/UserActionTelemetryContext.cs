/*
 * Describes one user action for telemetry, with a required activity name and description and an
 * optional action context and view area.
 */
using Pelberia.Baseball.Core.Services.Telemetry;

namespace Pelberia.Baseball.Core.Services.Telemetry;

public sealed class UserActionTelemetryContext
{
    public required string ActivityName { get; init; }

    public required string Description { get; init; }

    public string ActionContext { get; init; }

    public string ViewArea { get; init; }
}
