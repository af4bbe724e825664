/*
 * Pairs a type id with a relative position for an auto-pause marker.
 */
namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

public record AutoPauseMarkerPosition(string TypeId, double RelativePosition);
