/*
 * Describes a context menu item whose child popup is a color picker. The base item always gets the
 * fixed "ColorPickerMenuItemCustomView" popup contract, and the item hands itself to that popup as
 * its data context, along with the selected color and two palettes of color strings.
 */
using System.Collections.Generic;
using System.Windows.Input;
using SkiaSharp;
using Pelberia.Controls.ViewModels;

namespace Pelberia.Editor.ViewModel.Abstract;

public class ColorPickerContextMenuItemViewModel : ContextMenuItemViewModel, IContextMenuDataContext
{
    public SKColor? SelectedColor { get; }
    public IEnumerable<string> ChromaticColors { get; }
    public IEnumerable<string> AchromaticColors { get; }

    public ColorPickerContextMenuItemViewModel(string text, ICommand? command, SKColor? selectedColor, IEnumerable<string>? achromaticColors = null, IEnumerable<string>? availableColors = null)
        : base(text, command, customChildPopupContentContract: "ColorPickerMenuItemCustomView", isEnabled: true)
    {
        SelectedColor = selectedColor;
        // Null palettes fall back to the shared default lists from VariantsViewModel. The
        // chromatic palette comes from the availableColors argument.
        ChromaticColors = availableColors ?? VariantsViewModel.VerticalHueSets;
        AchromaticColors = achromaticColors ?? VariantsViewModel.AchromaticColorsWithTransparentList;
    }

    public object? GetDataContext()
    {
        return this;
    }
}
