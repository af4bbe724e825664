/*
 * Builds the popup content for two colour pickers: one for background colour with an opacity
 * control, and one for text colour. Each builds a padded StackPanel and adds a ColorPickerPalette
 * whose command and selected colour are bound by path. The panel is then wrapped in a scope fixed
 * to the light theme. All bindings use relative paths, so they resolve against the DataContext the
 * returned control inherits.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Styling;
using SkiaSharp;
using Pelberia.Client.Controls.Avalonia.Controls;
using Pelberia.Client.Controls.TextOverlay.Avalonia.Controls;
using Pelberia.Controls.ViewModels;
using System;

namespace Pelberia.Editor.View.Media;

public partial class MediaPlayerHost : UserControl, IDisposable
{
    /// <summary>
    /// Colour palette with an opacity picker that is shown while the selected colour is not transparent.
    /// </summary>
    private Control CreateColorWithOpacityPickerContent()
    {
        var panel = CreatePickerPanel();

        panel.Children.Add(CreateColorPickerPalette("SelectBackgroundColorCommand", "Settings.BackgroundColor.Value"));

        var opacityPicker = new OpacityPicker();
        // The converter resource and SKColors.Transparent drive visibility, so the picker follows
        // whether the background colour matches transparent.
        opacityPicker.Bind(IsVisibleProperty, new Binding("Settings.BackgroundColor.Value")
        {
            Converter = this.FindResource("NotMatchingObjectToBoolConverter") as IValueConverter,
            ConverterParameter = SKColors.Transparent
        });
        // This is the same colour path the palette selects, plus the separate
        // BackgroundTransparency value.
        opacityPicker.Bind(OpacityPicker.SelectedColorProperty, new Binding("Settings.BackgroundColor.Value"));
        opacityPicker.Bind(OpacityPicker.SelectedTransparencyProperty, new Binding("Settings.BackgroundTransparency"));
        panel.Children.Add(opacityPicker);

        // Descendants resolve theme resources as Light whatever the application theme is.
        return CreateLightScope(panel);
    }

    /// <summary>
    /// Colour palette only.
    /// </summary>
    private Control CreateColorPickerContent()
    {
        var panel = CreatePickerPanel();

        panel.Children.Add(CreateColorPickerPalette("SelectTextColorCommand", "TextColor"));

        return CreateLightScope(panel);
    }

    private static StackPanel CreatePickerPanel()
    {
        return new StackPanel
        {
            Margin = new Thickness(15, 15, 15, 15),
            Spacing = 10
        };
    }

    private static ThemeVariantScope CreateLightScope(Control child)
    {
        return new ThemeVariantScope
        {
            RequestedThemeVariant = ThemeVariant.Light,
            Child = child
        };
    }

    private ColorPickerPalette CreateColorPickerPalette(string selectColorCommandPath, string selectedColorPath)
    {
        var palette = new ColorPickerPalette();
        // The list is looked up from this control's resource tree when the method runs.
        palette.SetValue(ColorPickerPalette.AchromaticColorsProperty, this.FindResource("AchromaticColorsWithTransparentList"));
        // These hue sets are static, so every palette shares the same instance.
        palette.SetValue(ColorPickerPalette.ChromaticColorsProperty, VariantsViewModel.VerticalHueSets);
        palette.SetValue(ColorPickerPalette.ShowCustomColorPickerProperty, true);
        // Each caller passes its own paths, so one builder serves both the background and the text
        // pickers.
        palette.Bind(ColorPickerPalette.SelectColorCommandProperty, new Binding(selectColorCommandPath));
        palette.Bind(ColorPickerPalette.SelectedColorProperty, new Binding(selectedColorPath));
        return palette;
    }
}
