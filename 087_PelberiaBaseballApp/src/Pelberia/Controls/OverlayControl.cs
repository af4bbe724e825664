using System;
using Avalonia.Controls;
using Avalonia.Media;

namespace Pelberia.Controls;

/// <summary>
/// A layer laid over the window's content (the about box, message boxes): a content control that
/// the window shows while its view model asks for it; its look comes from the template it is given,
/// its content on a white ground.
/// </summary>
public class OverlayControl : ContentControl
{
    public OverlayControl() => Background = Brushes.White;

    protected override Type StyleKeyOverride => typeof(ContentControl);
}
