using System;
using Avalonia.Controls;

namespace Pelberia.Controls;

/// <summary>
/// A layer laid over the window's content (the about box, message boxes): a content control that
/// the window shows while its view model asks for it; its look comes from the template it is given.
/// </summary>
public class OverlayControl : ContentControl
{
    protected override Type StyleKeyOverride => typeof(ContentControl);
}
