using System;
using Avalonia.Controls;

namespace Pelberia.Controls;

/// <summary>
/// An expander laid along the side of a view (the data filter and quick select panels): its
/// content opens beside the toggle in the direction it is given; the views give it its template.
/// </summary>
public class SideExpander : Expander
{
    protected override Type StyleKeyOverride => typeof(Expander);
}
