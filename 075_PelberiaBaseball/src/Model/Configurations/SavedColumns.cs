using Newtonsoft.Json;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.Configurations;

/// <summary>
/// The user's chosen columns of one screen (context): six column kinds and their widths. A layout
/// whose columns are all None is empty, so the screen keeps its defaults.
/// </summary>
public sealed class SavedColumn
{
    [JsonConstructor]
    public SavedColumn(SavedColumnContext context)
    {
        Context = context;
    }

    public SavedColumnContext Context { get; }

    public SelectableColumn Column1 { get; set; }
    public SelectableColumn Column2 { get; set; }
    public SelectableColumn Column3 { get; set; }
    public SelectableColumn Column4 { get; set; }
    public SelectableColumn Column5 { get; set; }
    public SelectableColumn Column6 { get; set; }

    public double Column1Width { get; set; }
    public double Column2Width { get; set; }
    public double Column3Width { get; set; }
    public double Column4Width { get; set; }
    public double Column5Width { get; set; }
    public double Column6Width { get; set; }

    [JsonIgnore]
    public bool IsEmpty => new[] { Column1, Column2, Column3, Column4, Column5, Column6 }.All(c => c == SelectableColumn.None);

    public SavedColumn Clone() => (SavedColumn)MemberwiseClone();
}

/// <summary>
/// Every saved column layout of the user, stored as one app storage record (Id is empty until it
/// is first stored).
/// </summary>
public sealed class SavedColumns
{
    public EntityId Id { get; set; }

    public List<SavedColumn> Columns { get; set; } = [];
}
