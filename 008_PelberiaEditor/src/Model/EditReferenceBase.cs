/*
 * Root of all edit references: a required title, plus an optional playlist type and a view list
 * that overrides the default views.
 */
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.Model;

public abstract class EditReferenceBase
{
    public abstract string Title { get; set; }

    public PlaylistType? PlaylistType { get; set; }
    public PresentationViewType[]? OverridenAvailableViews { get; set; }
}
