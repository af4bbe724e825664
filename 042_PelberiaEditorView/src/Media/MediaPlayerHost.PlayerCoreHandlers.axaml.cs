/*
 * Part of the media player host that reacts to pointer release on the playback surface and to
 * window-closing requests, and builds the color lists, brushes, highlight converter and
 * color-picker content it uses. Closing is vetoed while a canvas operation is active; otherwise
 * playback is paused through the event manager and the shape under the last canvas mouse position
 * is hit-tested to settle the selection.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Styling;
using Serilog;
using SkiaSharp;
using Pelberia.Client.Controls.Avalonia.Controls;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Slider;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Controls.ViewModels;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.View.ValueConverters;
using Pelberia.Editor.ViewModel.Events;
using Pelberia.VideoPlayer.Core;
using Pelberia.VideoPlayer.FFME.Core;

namespace Pelberia.Editor.View.Media;

public partial class MediaPlayerHost : UserControl, IDisposable
{
    private async void OnSurfacePointerReleased(object? sender, PointerEventArgs e)
    {
        // The auto-hide timer step runs only when auto-hide is enabled, the view is in default
        // mode and media is playing.
        if (_isAutoHidePanel && _viewMode == AppViewMode.Default && _mediaPlayerStateProvider.IsPlaying)
        {
            await AutoHidePanelTimerTick();
        }
    }

    private void OnWindowClosed(object? sender, System.ComponentModel.CancelEventArgs ea)
    {
        if (_canvasDataContext.ActiveOperation.IsActive())
        {
            // Setting Cancel on the cancelable args stops the close while a canvas operation is
            // still in progress.
            ea.Cancel = true;
            return;
        }
        _eventManager.GetEvent<MediaPlayerActionEvent>().Publish(MediaPlayerActionEventArgs.Pause());
        // The last mouse position in canvas coordinates is narrowed from double to float for the
        // SkiaSharp hit test.
        var position = new SKPoint((float)_lastMousePositionInCanvas.X, (float)_lastMousePositionInCanvas.Y);
        ShapePartHit shapePartHit = default;

        if (_canvasDataContext.IsSideBarExpanded)
        {
            // The crosshair tool is chosen before the hit test runs.
            _canvasDataContext.ChooseTool(ShapeType.Crosshair);
            var hitShape = _canvasDataContext.GetHitShape(position, ref shapePartHit);
            if (hitShape == null)
            {
                // A miss clears any existing selection.
                _canvasDataContext.ResetSelection();
                return;
            }
            // Selection is added only in editable mode, and only for a selectable shape that is
            // not already selected.
            if (!_canvasDataContext.IsReadOnly && !hitShape.IsSelected && hitShape.IsSelectable)
            {
                _canvasDataContext.SelectShape(hitShape, true, false);
            }
        }
    }

    private static List<string> CreateAchromaticColorsWithoutTransparent()
        => new List<string> { "White", "Black" };

    private static List<string> CreateAchromaticColors()
        => new List<string> { "Transparent", "White", "Black" };

    /// <summary>
    /// ARGB value with alpha 0, so the white channels never show.
    /// </summary>
    private static SolidColorBrush CreateTransparentBrush()
        => new SolidColorBrush { Color = Color.FromUInt32(0x00FFFFFF) };

    /// <summary>
    /// ARGB value with full alpha and zero blue, giving opaque yellow.
    /// </summary>
    private static SolidColorBrush CreateYellowBrush()
        => new SolidColorBrush { Color = Color.FromUInt32(0xFFFFFF00) };

    private global::Pelberia.Themes.Avalonia.ValueConverters.BoolToValueConverter<IBrush> CreateHighlightBrushConverter()
        => new global::Pelberia.Themes.Avalonia.ValueConverters.BoolToValueConverter<IBrush>
        {
            // Resources are looked up by key at call time: false maps to the transparent brush,
            // true to yellow.
            FalseValue = (IBrush)this.FindResource("TransparentBrush")!,
            TrueValue = (IBrush)this.FindResource("YellowBrush")!
        };

    private Control CreateColorPickerContent()
    {
        var palette = new ColorPickerPalette();
        palette.SetValue(ColorPickerPalette.AchromaticColorsProperty, this.FindResource("AchromaticColorsWithoutTransparentList"));
        palette.SetValue(ColorPickerPalette.ChromaticColorsProperty, VariantsViewModel.VerticalHueSets);
        palette.SetValue(ColorPickerPalette.ShowCustomColorPickerProperty, true);

        var panel = new StackPanel
        {
            Margin = new Thickness(15, 15, 15, 15),
            Spacing = 10
        };
        panel.Children.Add(palette);

        // The scope forces the Light theme variant on the picker, whatever the surrounding theme
        // is.
        return new ThemeVariantScope
        {
            RequestedThemeVariant = ThemeVariant.Light,
            Child = panel
        };
    }
}
