/*
 * Wraps an icon path whose fill tracks the hover and pressed state, and runs an optional click
 * callback on Execute.
 */
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Layout.Brushes;
using Path = Pelberia.Client.Skia.Layout.Path;
using System;
using SkiaSharp;

namespace Pelberia.Client.Controls.Timeline;

internal class Button
{
    public Path Content { get; }
    private bool isSelected = false;
    private readonly Action _clickHandler;

    private bool _isHovered;
    public bool IsHovered
    {
        get { return _isHovered; }
        set
        {
            // The colour is refreshed only when the value actually changes, so setting the same
            // value leaves any colour set by Execute in place.
            if (_isHovered != value)
            {
                _isHovered = value;
                RefreshButtonColor();
            }
        }
    }

    private bool _isPressed;
    public bool IsPressed
    {
        get { return _isPressed; }
        set
        {
            if (_isPressed != value)
            {
                _isPressed = value;
                RefreshButtonColor();
            }
        }
    }

    public void RefreshButtonColor()
    {
        // Pressed wins over hovered: pressed gives light gray, hovered gives gray, and otherwise
        // black.
        var color = IsPressed ? SKColors.LightGray : IsHovered ? SKColors.Gray : SKColors.Black;

        Content.Fill = new ColorBrush(color);

    }

    public Button(SKPath iconPath, Action clickHandler = null)
    {
        _clickHandler = clickHandler;

        Content = new Path
        {
            Fill = new ColorBrush(SKColors.Black),
            ViewBox = SKRect.Create(36f, 36f),
            Source = iconPath
        };

    }

    public void Execute()
    {
        // This colour stays until a hover or press change calls RefreshButtonColor.
        Content.Fill = new ColorBrush(SKColors.LightGray);
        isSelected = !isSelected;
        _clickHandler?.Invoke();
    }
}
