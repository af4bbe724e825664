namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// A facet value that names an entity (a label, a game type, a conference, a division): two values
/// are the same facet when they name the same entity; the name is what the facet shows.
/// </summary>
public sealed class EntityRefFilterInfo : IEquatable<EntityRefFilterInfo>
{
    public EntityRefFilterInfo(EntityId id, string name)
    {
        Id = id;
        Name = name;
    }

    public EntityId Id { get; }

    public string Name { get; }

    public bool Equals(EntityRefFilterInfo? other) => other is not null && Id.Equals(other.Id);

    public override bool Equals(object? obj) => Equals(obj as EntityRefFilterInfo);

    public override int GetHashCode() => Id.GetHashCode();

    public override string ToString() => Name;
}
