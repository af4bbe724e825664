/*
 * Describes a grid's column setup, with a header object, visibility and display position per
 * column, and gives a text form listing each column's header and visibility.
 */
using System.Linq;

namespace Pelberia.Editor.Model.Configuration;

public class ConfigurationGridColumns
{
    public ColumnConfig[] Columns { get; init; }

    public override string ToString() => Columns.Select(x => x.ToString()).ToJoinedString(",", "Columns:[", "]");
}

public class ColumnConfig
{
    public object Header { get; init; }
    public bool IsVisible { get; set; }
    public int DisplayIndex { get; set; }

    /// <summary>
    /// Only Header and IsVisible appear in the text. DisplayIndex is left out.
    /// </summary>
    public override string ToString() => $"{Header}={IsVisible}";
}
