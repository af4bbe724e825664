/*
 * A named tag hierarchy holding top-level TagDefinition nodes plus display, perspective and button
 * settings. Clone copies these settings and deep-copies each root tag through the TagDefinition
 * copy constructor, while Dummy supplies one lazily built shared placeholder.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;

public class TagHierarchy(string id, string name, string group, string perspective, bool isEditable = false)
{
    public string Id { get; } = id;

    public string Name { get; } = name;
    public string PluralName { get; set; }

    public string Group { get; set; } = group;

    public bool IsEditable { get; set; } = isEditable;

    public bool IsVisible { get; set; }

    public IEnumerable<TagDefinition> Tags { get; set; } = [];
    public bool ShowHeader { get; set; } = true;
    
    public bool HasCustomTags { get; set; }

    /// <summary>
    /// Returns true when Tags is null or empty; otherwise true only if some root tag has
    /// HasMultipleEditableEntries, since children are not checked. HasCustomTags is not updated
    /// here.
    /// </summary>
    public bool DetermineCustomTags()
    {
        if (Tags != null && Tags.Any())
        {
            return Tags.Any(x => x.HasMultipleEditableEntries);
        }

        return true;
    }

    public int ScrollHeight { get; set; }

    public string SingleSelectGroup { get; set; }

    public static TagHierarchy Dummy => _dummy.Value;

    public string GenericItemType { get; set; }

    public string Perspective { get; } = perspective;

    public override string ToString()
    {
        return Name ?? "";
    }

    /// <summary>
    /// Requires a non-null Tags; each root subtree is searched with case-insensitive id matching.
    /// </summary>
    public bool ContainsId(string id) => Tags.Any(x => x.ContainsId(id));

    public bool IsDefaultPerspectiveColumn { get; set; }

    public bool IsDefaultPerspectiveRow { get; set; }

    public int? PerspectiveIndex { get; set; }

    public int FilterIndex { get; set; }

    public int? EditedButtonNameIndex { get; set; }

    public int? ButtonNameIndex { get; set; }

    public TagHierarchy Clone()
    {
        // FilterIndex is not among the copied values, so the clone's stays 0.
        return new TagHierarchy(Id, Name, Group, Perspective, IsEditable)
        {
            IsDefaultPerspectiveColumn = IsDefaultPerspectiveColumn,
            IsDefaultPerspectiveRow = IsDefaultPerspectiveRow,
            ButtonNameIndex = ButtonNameIndex,
            EditedButtonNameIndex = EditedButtonNameIndex,
            PerspectiveIndex = PerspectiveIndex,
            IsVisible = IsVisible,
            ShowHeader = ShowHeader,
            PluralName = PluralName,
            SingleSelectGroup = SingleSelectGroup,
            GenericItemType = GenericItemType,
            HasCustomTags = HasCustomTags,
            Tags = Tags.Select(t => new TagDefinition(t)).ToArray()
        };
    }

    /// <summary>
    /// Same root-level test as DetermineCustomTags, except that a null or empty Tags gives false
    /// here.
    /// </summary>
    public bool HasTagsWithMultipleEditableEntries => Tags?.Any(x => x.HasMultipleEditableEntries) ?? false;

    /// <summary>
    /// Built on first access to Dummy; every caller then shares this one mutable instance, which
    /// has an empty id and EditedButtonNameIndex 0.
    /// </summary>
    private static readonly Lazy<TagHierarchy> _dummy = new(() =>
        new TagHierarchy(string.Empty, "DummyCategory", "DummyGroup", "Dummy Perspective")
        {
            EditedButtonNameIndex = 0
        });
}
