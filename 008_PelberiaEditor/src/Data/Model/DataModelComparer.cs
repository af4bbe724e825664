/*
 * Equality comparers for tags and documents. GenericDataModelComparer matches by Id when both
 * sides have one, else by Iid when both are positive. Each tag comparer inherits it and tries that
 * identity match first. It then applies its own text rule: EventTagComparer needs node, hierarchy,
 * text and sport team and player text to agree, while the others compare Text alone or Text with a
 * player or team fallback. A null input never equals anything, another null included, and hashes
 * to -1. String comparisons are ordinal, so case counts.
 */
using LanvaLix;
using LanvaLix.Tagging;

namespace Pelberia.Editor.Data.Model;

public class EventTagComparer : GenericDataModelComparer, IEqualityComparer<EventTag>
{
    public static EventTagComparer Instance { get; } = new();

    public bool Equals(EventTag x, EventTag y)
    {
        if (x is null || y is null)
        {
            return false;
        }
        else if (x is not null && y is not null)
        {
            // This is the identity check through the inherited IDocument overload, and it returns
            // true at once on an Id or Iid match; if that check gives false, the field comparison
            // below decides.
            if (Equals((IDocument)x, (IDocument)y))
            {
                return true;
            }

            // All three must match ordinally, and null equals only null; for example, the same
            // node and hierarchy with Text "Shot" against "shot" is not a match.
            if (string.CompareOrdinal(x.NodeId, y.NodeId) == 0
                && string.CompareOrdinal(x.TagHierarchyId, y.TagHierarchyId) == 0
                && string.CompareOrdinal(x.Text, y.Text) == 0)
            {
                // For a plain EventTag the cast gives null, so two plain tags pass this check and
                // the next; a plain tag against a SportEventTag passes only when the sport tag's
                // team and player text are null.
                if (string.CompareOrdinal((x as SportEventTag)?.TeamTagText, (y as SportEventTag)?.TeamTagText) == 0)
                {
                    if (string.CompareOrdinal((x as SportEventTag)?.PlayerTagText, (y as SportEventTag)?.PlayerTagText) == 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        return false;
    }

    public int GetHashCode(EventTag obj)
    {
        if (obj is null)
        {
            return -1;
        }

        if (string.IsNullOrEmpty(obj.TagHierarchyId) && string.IsNullOrEmpty(obj.NodeId))
        {
            // Since the TagHierarchyId and NodeId are empty, then this is not one stored in Library. Perform a simple match with tag text only
            return (obj.Text ?? string.Empty).GetHashCode();
        }

        // XOR of the five string hashes, with a null value hashed as the empty string; for a plain
        // EventTag the team and player parts are the empty-string hash.
        return (obj.NodeId ?? string.Empty).GetHashCode()
               ^ (obj.TagHierarchyId ?? string.Empty).GetHashCode()
               ^ (obj.Text ?? string.Empty).GetHashCode()
               ^ ((obj as SportEventTag)?.TeamTagText ?? string.Empty).GetHashCode()
               ^ ((obj as SportEventTag)?.PlayerTagText ?? string.Empty).GetHashCode();
    }
}

public class EventTagTextComparer : GenericDataModelComparer, IEqualityComparer<EventTag>
{
    public static EventTagTextComparer Instance { get; } = new();

    public bool Equals(EventTag x, EventTag y)
    {
        if (x is null || y is null)
        {
            return false;
        }
        else if (x is not null && y is not null)
        {
            if (Equals((IDocument)x, (IDocument)y))
            {
                return true;
            }

            // Outside the identity match only Text counts, so two tags from different nodes with
            // the same Text are equal.
            return string.CompareOrdinal(x.Text, y.Text) == 0;
        }

        return false;
    }

    public int GetHashCode(EventTag obj)
    {
        if (obj is null)
        {
            return -1;
        }

        // Hashes Text alone, with null hashed as the empty string.
        return (obj.Text ?? string.Empty).GetHashCode();
    }
}

public class EventTagPlayerTextComparer : GenericDataModelComparer, IEqualityComparer<EventTag>
{
    public static EventTagPlayerTextComparer Instance { get; } = new();

    public bool Equals(EventTag x, EventTag y)
    {
        if (x is null || y is null)
        {
            return false;
        }
        else if (x is not null && y is not null)
        {
            if (Equals((IDocument)x, (IDocument)y))
            {
                return true;
            }

            // The ?? falls back to PlayerTagText only when Text is null, not when it is empty.
            // Example: x.Text null with PlayerTagText "23" against y.Text "23" is equal, but
            // x.Text "" with PlayerTagText "23" against y.Text "23" is not.
            return string.CompareOrdinal(x.Text ?? (x as SportEventTag)?.PlayerTagText, y.Text ?? (y as SportEventTag)?.PlayerTagText) == 0;
        }

        return false;
    }

    public int GetHashCode(EventTag obj)
    {
        if (obj is null)
        {
            return -1;
        }

        // Uses the same fallback chain as Equals and ends at the empty string.
        return (obj.Text ?? (obj as SportEventTag)?.PlayerTagText ?? string.Empty).GetHashCode();
    }
}

public class EventTagTeamTextComparer : GenericDataModelComparer, IEqualityComparer<EventTag>
{
    public static EventTagTeamTextComparer Instance { get; } = new();

    public bool Equals(EventTag x, EventTag y)
    {
        if (x is null || y is null)
        {
            return false;
        }
        else if (x is not null && y is not null)
        {
            if (Equals((IDocument)x, (IDocument)y))
            {
                return true;
            }

            // Same rule as the player variant, but it falls back to TeamTagText.
            return string.CompareOrdinal(x.Text ?? (x as SportEventTag)?.TeamTagText, y.Text ?? (y as SportEventTag)?.TeamTagText) == 0;
        }

        return false;
    }

    public int GetHashCode(EventTag obj)
    {
        if (obj is null)
        {
            return -1;
        }

        return (obj.Text ?? (obj as SportEventTag)?.TeamTagText ?? string.Empty).GetHashCode();
    }
}

/// <summary>
/// Base identity comparer; the tag comparers inherit it and call its IDocument overload as their
/// first check.
/// </summary>
public class GenericDataModelComparer : IEqualityComparer<IDocument>, IEqualityComparer<DocumentRef>
{
    /// <summary>
    /// Shared instance; the class keeps no instance state, so one object serves every caller.
    /// </summary>
    public static GenericDataModelComparer Instance = new();

    public bool Equals(IDocument x, IDocument y)
    {
        if (x is null || y is null)
        {
            return false;
        }
        else if (x is not null && y is not null)
        {
            // Id decides when both sides have one. If only one side has an Id, the Iid branch
            // still runs: x.Id "a" and y.Id null with both Iids 7 gives true.
            if (!string.IsNullOrEmpty(x.Id) && !string.IsNullOrEmpty(y.Id))
            {
                return string.CompareOrdinal(x.Id, y.Id) == 0;
            }
            else if (x.Iid > 0 && y.Iid > 0)
            {
                return x.Iid == y.Iid;
            }
        }

        return false;
    }

    /// <summary>
    /// Applies the same Id-then-Iid rule as the IDocument overload, for DocumentRef.
    /// </summary>
    public bool Equals(DocumentRef x, DocumentRef y)
    {
        if (x is null || y is null)
        {
            return false;
        }
        else if (x is not null && y is not null)
        {
            if (!string.IsNullOrEmpty(x.Id) && !string.IsNullOrEmpty(y.Id))
            {
                return string.CompareOrdinal(x.Id, y.Id) == 0;
            }
            else if (x.Iid > 0 && y.Iid > 0)
            {
                return x.Iid == y.Iid;
            }
        }

        return false;
    }

    public int GetHashCode(IDocument obj)
    {
        if (obj is null)
        {
            return -1;
        }

        // Hashes the Id when there is one, else the Iid, so a pair equal by Id hashes alike
        // whatever their Iids.
        return !string.IsNullOrEmpty(obj.Id) ? obj.Id.GetHashCode() : obj.Iid.GetHashCode();
    }

    public int GetHashCode(DocumentRef obj)
    {
        if (obj is null)
        {
            return -1;
        }

        return !string.IsNullOrEmpty(obj.Id) ? obj.Id.GetHashCode() : obj.Iid.GetHashCode();
    }
}
