/*
 * Builds the editor's background-colour picker in code: a light-themed scope holding a palette and
 * an opacity picker. Both controls bind to the background colour and opacity on the inherited
 * DataContext, so the returned control needs a DataContext carrying those paths and the command.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Styling;
using SkiaSharp;
using Pelberia.Client.Controls.Avalonia.Controls;
using Pelberia.Client.Controls.TextOverlay.Avalonia.Controls;
using Pelberia.Controls.ViewModels;

namespace Pelberia.Editor.View.Media;
public partial class MediaPlayerHost : UserControl,IDisposable
{
     private Control BuildBackgroundColorPicker()
     {
          var scope = new ThemeVariantScope();
          // Forces the light variant for everything inside, whatever the application theme is.
          scope.SetValue(ThemeVariantScope.RequestedThemeVariantProperty, ThemeVariant.Light);

          var panel = new StackPanel();
          scope.Child = panel;
          panel.SetValue(MarginProperty, new Thickness(15));
          panel.SetValue(StackPanel.SpacingProperty, 10d);

          var palette = new ColorPickerPalette();
          panel.Children.Add(palette);
          // When the resource is missing, the palette keeps its own default achromatic colours.
          if (this.TryFindResource("AchromaticColorsWithTransparentList", ThemeVariant.Light, out var achromaticColors))
          {
               palette.SetValue(ColorPickerPalette.AchromaticColorsProperty, achromaticColors);
          }
          palette.SetValue(ColorPickerPalette.ChromaticColorsProperty, VariantsViewModel.VerticalHueSets);
          palette.SetValue(ColorPickerPalette.ShowCustomColorPickerProperty, true);
          // These bindings have no Source, so they resolve against the DataContext that the
          // returned control inherits.
          palette.Bind(ColorPickerPalette.SelectColorCommandProperty, new Binding("SelectColorCommand"));
          palette.Bind(ColorPickerPalette.SelectedColorProperty, new Binding("Overlay.BackgroundColor.Value"));

          var opacityPicker = new OpacityPicker();
          panel.Children.Add(opacityPicker);
          // If the converter resource is not found, the `as` cast below passes a null converter.
          this.TryFindResource("NotMatchingObjectToBoolConverter", ThemeVariant.Light, out var notMatchingConverter);
          opacityPicker.Bind(Visual.IsVisibleProperty, new Binding("Overlay.BackgroundColor.Value")
          {
               Converter = notMatchingConverter as IValueConverter,
               ConverterParameter = SKColors.Transparent
          });
          opacityPicker.Bind(OpacityPicker.SelectedColorProperty, new Binding("Overlay.BackgroundColor.Value"));
          // Colour and transparency are stored separately; only the transparency comes from this
          // picker.
          opacityPicker.Bind(OpacityPicker.SelectedTransparencyProperty, new Binding("Overlay.BackgroundOpacity"));

          // Returns the scope rather than the panel, so the light theme wraps the whole picker.
          return scope;
     }
}
