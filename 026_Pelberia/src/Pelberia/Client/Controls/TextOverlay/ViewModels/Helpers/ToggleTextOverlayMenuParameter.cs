/*
 * Carries the arguments for toggling a text overlay menu: the target menu, whether the toggle-off
 * modifier was held, and a flag, false by default, that suppresses the on-selected action.
 */
using Pelberia.Client.Controls.TextOverlay.ViewModels;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Helpers;

public class ToggleTextOverlayMenuParameter(
    TextOverlayMenuViewModel menu,
    bool isToggleOffModifierPressed,
    bool suppressOnSelectedAction = false)
{
    public TextOverlayMenuViewModel Menu { get; } = menu;
    public bool IsToggleOffModifierPressed { get; } = isToggleOffModifierPressed;
    public bool SuppressOnSelectedAction { get; } = suppressOnSelectedAction;
}
