using System.Collections.Generic;
using System.ComponentModel;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// How a grid column sorts: the properties it sorts by, in order. A property with a forced
/// direction always sorts that way; the others follow the column's direction.
/// </summary>
public class CustomSortDescriptor
{
    public CustomSortDescriptor()
    {
    }

    public CustomSortDescriptor(string? propertyName, ListSortDirection? forcedSortDirection)
    {
        if (!string.IsNullOrEmpty(propertyName))
        {
            Items.Add(new CustomSortDescription { PropertyName = propertyName, ForcedSortDirection = forcedSortDirection });
        }
    }

    public IList<CustomSortDescription> Items { get; } = new List<CustomSortDescription>();
}

public class CustomSortDescription
{
    public string PropertyName { get; set; } = string.Empty;

    public ListSortDirection? ForcedSortDirection { get; set; }
}
