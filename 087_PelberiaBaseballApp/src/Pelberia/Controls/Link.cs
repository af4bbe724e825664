using System;
using Avalonia.Controls;

namespace Pelberia.Controls;

/// <summary>
/// A hyperlink-looking button (the editor download link of the message box): its text is its
/// content and a click runs its command; the "link" style class gives it its look.
/// </summary>
public class Link : Button
{
    protected override Type StyleKeyOverride => typeof(Button);
}
