/*
 * Bundles what to do once the tagging pane opens with an optional pane placement.
 */
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.Infrastructure.Interfaces;

public record OpenTaggingParameters(OpenTaggingPaneEventArgs.ExecuteWhenOpenedEnum OpeningAction, PanelPlacement? PanePlacement)
{
    /// <summary>
    /// Does nothing on open and leaves placement unset. A new instance is created on each access.
    /// </summary>
    public static OpenTaggingParameters Default => new(OpenTaggingPaneEventArgs.ExecuteWhenOpenedEnum.DoNothing, null);
}
