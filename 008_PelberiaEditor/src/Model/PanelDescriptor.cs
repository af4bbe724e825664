/*
 * Describes a display panel by id, placement, playlist type, view type and optional edit type.
 * Equality is layered: EditEquals compares id and edit type, EditPlacementEquals adds placement,
 * and Equals adds view type. The hash uses only the id, so it stays consistent with all three.
 * PlaylistType is never compared.
 */
using System.Text.Json.Serialization;
using Pelberia.Editor.Model.Events;
using LanvaLix.Editor;

namespace Pelberia.Editor.Model;

public class PanelDescriptor
{
    /// <summary>
    /// Used as the empty panel, with id -1 and no placement or view type.
    /// </summary>
    public static readonly PanelDescriptor None = new(PanelPlacement.None)
    {
        Id = -1,
        ViewType = PresentationViewType.None
    };

    public PanelDescriptor(PanelPlacement placement)
    {
        this.Placement = placement;
    }

    public int Id { get; set; }

    public PanelPlacement Placement { get; set; }

    public PlaylistType PlaylistType { get; set; }

    public PresentationViewType ViewType { get; set; }
    
    public EditType? EditType { get; set; }

    public bool EditPlacementEquals(object obj)
    {
        // Ignores ViewType and PlaylistType.
        return obj is PanelDescriptor panelHost && EditEquals(panelHost) && Placement == panelHost.Placement;
    }
    
    /// <summary>
    /// Compares only Id and EditType; two null edit types count as equal.
    /// </summary>
    public bool EditEquals(PanelDescriptor other)
    {
        if (other == null) return false;

        var editTypeEquals = (EditType == null && other.EditType == null) ||
                             (EditType?.Equals(other.EditType) ?? false);

        return this.Id == other.Id && editTypeEquals;
    }

    public override bool Equals(object obj)
    {
        // Descriptors that differ only in PlaylistType are equal.
        return obj is PanelDescriptor panelHost && EditPlacementEquals(obj) && ViewType == panelHost.ViewType;
    }

    public override string ToString()
    {
        return $"{Id} {PlaylistType} {ViewType}";
    }

    public override int GetHashCode()
    {
        return Id.GetHashCode();
    }

    public PanelDescriptor ForViewType(PresentationViewType viewType)
    {
        // Returns the same instance when the view type already matches, so callers cannot rely on
        // getting a new object.
        return this.ViewType == viewType ? this : new PanelDescriptor(Placement)
        {
            Id = Id,
            PlaylistType = PlaylistType,
            EditType = EditType,
            ViewType = viewType,
        };
    }
}
