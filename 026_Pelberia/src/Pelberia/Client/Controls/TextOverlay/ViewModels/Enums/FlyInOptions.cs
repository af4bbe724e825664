/*
 * Names four directions from which a fly-in can travel.
 */
namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;

public enum FlyInOptions
{
    LeftToRight,
    RightToLeft,
    TopToBottom,
    BottomToTop
}
