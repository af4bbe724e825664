/*
 * A node in a tag tree, holding display, timeline, perspective and filter settings plus its child
 * Tags and a ParentTag link. The copy constructor deep-copies the subtree, GetAllTags flattens it,
 * and ContainsId searches it recursively. Equality and hashing use only Id, HierarchyId, ParentId
 * and EditableSubTag, so nodes with different names or children can still compare equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;

public class TagDefinition
{
    public string Id { get; set; }
    public string HierarchyId { get; }
    public string ParentId { get; }

    public string Name { get; init; }

    public ushort Level { get; private set; }

    public string EditableSubTag { get; set; }
    public IEnumerable<TagDefinition> Tags { get; set; }
    public TagDefinition ParentTag { get; set; }
    public int TimelineIndex { get; set; }

    public int PerspectiveNodeIndex { get; set; }
    public int FilterIndex { get; set; }

    public string CompositePerspectiveNode { get; set; }

    public string CustomPerspective { get; set; }

    public string CustomPerspectiveNodeName { get; set; }

    public bool VisibleInPerspective { get; set; }

    public bool VisibleInTimeline { get; set; }
    public bool IsVisible { get; set; }

    public int? EditedButtonNameIndex { get; set; }

    public int? ButtonNameIndex { get; set; }

    public bool HasMultipleEditableEntries { get; set; }

    public string PerspectiveNodeTooltip { get; set; }

    public bool CanUserSelect { get; set; }

    public bool IsParentFallBack { get; set; }

    public string Color { get; init; }

    public TagDefinition(string name, string hierarchyId)
    {
        // Trailing whitespace is trimmed and a null name stays null; each instance gets a fresh
        // 32-hex-digit Guid id without dashes (format N).
        Name = name?.TrimEnd();
        HierarchyId = hierarchyId;
        Id = Guid.NewGuid().ToString("N");
        CanUserSelect = true;
    }

    public TagDefinition(string id, string hierarchyId, string parentId, string name, ushort level = 0) :
        this(name, hierarchyId)
    {
        // Runs after the chained constructor, so the given id replaces the generated one, even
        // when it is null.
        Id = id;
        ParentId = parentId;
        Level = level;
    }

    public TagDefinition(TagDefinition otherTagDefinition)
    {
        Id = otherTagDefinition.Id;
        HierarchyId = otherTagDefinition.HierarchyId;
        Name = otherTagDefinition.Name?.TrimEnd();
        Level = otherTagDefinition.Level;
        ParentId = otherTagDefinition.ParentId;
        VisibleInPerspective = otherTagDefinition.VisibleInPerspective;
        VisibleInTimeline = otherTagDefinition.VisibleInTimeline;
        PerspectiveNodeTooltip = otherTagDefinition.PerspectiveNodeTooltip;
        EditableSubTag = otherTagDefinition.EditableSubTag?.TrimEnd();
        ButtonNameIndex = otherTagDefinition.ButtonNameIndex;
        IsVisible = otherTagDefinition.IsVisible;
        CanUserSelect = otherTagDefinition.CanUserSelect;
        EditedButtonNameIndex = otherTagDefinition.EditedButtonNameIndex;
        HasMultipleEditableEntries = otherTagDefinition.HasMultipleEditableEntries;
        // Children are copied recursively, and each copy's ParentTag points to this new node
        // rather than the source; a null Tags becomes an empty list. ParentTag, TimelineIndex,
        // PerspectiveNodeIndex, FilterIndex and the custom perspective fields are not copied and
        // keep their defaults.
        Tags = otherTagDefinition.Tags?.Select(x =>
            new TagDefinition(x)
            {
                ParentTag = this
            }).ToList() ?? [];
        Color = otherTagDefinition.Color;
    }

    public override string ToString()
    {
        return $"{Name} {EditableSubTag}";
    }

    public bool ContainsId(string id)
    {
        // The id match ignores case, and the id argument must be non-null because Equals is called
        // on it; otherwise every descendant is searched depth-first.
        return id.Equals(Id, StringComparison.OrdinalIgnoreCase) ||
               (Tags != null && Tags.Any(x => x.ContainsId(id)));
    }

    protected bool Equals(TagDefinition other)
    {
        return Id == other.Id && HierarchyId == other.HierarchyId && ParentId == other.ParentId &&
               EditableSubTag == other.EditableSubTag;
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj))
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        if (obj.GetType() != this.GetType())
        {
            return false;
        }

        return Equals((TagDefinition)obj);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Id, HierarchyId, ParentId, EditableSubTag);
    }

    public bool HasParent => !string.IsNullOrEmpty(ParentId);

    public TagDefinition[] GetAllTags()
    {
        // Descendants come before the node itself: for A with children B and C, where B has child
        // D, the result is B, C, D, A.
        return GetChildTags(this).Concat(new[] { this }).ToArray();
    }

    private List<TagDefinition> GetChildTags(TagDefinition tag)
    {
        var tags = new List<TagDefinition>();
        // Each call lists a node's direct children before any of their descendants.
        tags.AddRange(tag.Tags ?? []);
        tags.AddRange((tag.Tags ?? []).SelectMany(t => GetChildTags(t)));
        return tags;
    }
}
