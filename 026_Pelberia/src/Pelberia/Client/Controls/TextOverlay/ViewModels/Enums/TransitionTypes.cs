/*
 * Names the transition kinds: none, fly in, fly out and fade.
 */
namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;

public enum TransitionTypes
{
    None,
    FlyIn,
    FlyOut,
    Fade
}
