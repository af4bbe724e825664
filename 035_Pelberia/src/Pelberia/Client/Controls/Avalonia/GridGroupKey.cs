/*
 * Identifies a grid group by title, id and item count. It renders as text such as "Name (3
 * clips)". It compares equal on all three values but hashes on the id alone.
 */
namespace Pelberia.Client.Controls.Avalonia;

public class GridGroupKey
{
    public GridGroupKey(string title, string id, int itemsCount)
    {
        Title = title;
        Id = id;
        ItemsCount = itemsCount;
    }

    public string Title { get; }
    public string Id { get; }
    /// <summary>
    /// Settable and part of Equals but not of GetHashCode, so changing it leaves the hash
    /// unchanged.
    /// </summary>
    public int ItemsCount { get; set; }

    public static GridGroupKey Empty { get; } = new("", "", 0);

    public override string ToString()
    {
        // Singular only for exactly one, so zero reads "0 clips".
        var itemsCountText = ItemsCount == 1 ? "clip" : "clips";
        return $"{Title} ({ItemsCount} {itemsCountText})";
    }

    private bool Equals(GridGroupKey other)
    {
        return Id == other.Id && ItemsCount == other.ItemsCount && Title == other.Title;
    }

    public override bool Equals(object obj)
    {
        if (obj is null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        if (obj.GetType() != GetType())
        {
            return false;
        }

        return Equals((GridGroupKey) obj);
    }

    public override int GetHashCode()
    {
        // Keys equal by Equals share an id and therefore a hash.
        return Id.GetHashCode();
    }
}
