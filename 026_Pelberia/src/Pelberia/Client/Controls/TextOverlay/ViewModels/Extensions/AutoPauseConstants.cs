/*
 * Shared name prefix for auto-pause markers, as in the player's AutoPause_1.
 */
#pragma warning disable SA1600
namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Extensions;

public static class AutoPauseConstants
{
    public const string AutoPauseMarkerPrefix = "AutoPause_";
}
