namespace Pelberia.Editor.Model.Configuration;

/// <summary>
/// A stored grid sort key: the property sorted by and its direction.
/// </summary>
public record SortDescription(string PropertyName, bool Ascending = true);
