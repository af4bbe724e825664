using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Timeline;

/// <summary>
/// One way of laying out a source edit's timeline rows ("Classic", "Players", a team, ...): which
/// tags it shows, the assistant that builds its rows, and the rows the user collapsed in it.
/// </summary>
public abstract class TimelineSourceEditPerspectiveBase
{
    protected TimelineSourceEditPerspectiveBase(string title)
    {
        Title = title;
    }

    /// <summary>The perspective's name; the saved row order of an edit is kept per title.</summary>
    public string Title { get; }

    /// <summary>Completed once a perspective that prepares only once has done so.</summary>
    protected TaskCompletionSource<object?> InitTCS { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public bool IsInitialized => InitTCS.Task.IsCompleted;

    /// <summary>Whether the owner filter may show the Pelberia tags owner in this perspective.</summary>
    public virtual bool IsPelberiaTagsOwnerEnabled => true;

    /// <summary>Narrows the tags that the timeline filters already include; every tag by default.</summary>
    public Func<EventTag, bool> TagsSelector { get; protected set; } = _ => true;

    /// <summary>The collapsed state of the rows the user changed from their default, by row identity.</summary>
    public Dictionary<string, bool>? CollapsedRowsSnapshot { get; set; }

    public virtual Task Init() => Task.CompletedTask;

    /// <summary>Whether the tag of the clip shows on a row in this perspective.</summary>
    public abstract bool GetIsTagIncludedInFilters(EventTag tag, CustomerClipRowBaseViewModel parentClip);

    internal abstract HierarchyTimelineBridgeAssistantBase GetHierarchyAssistant(
        CreateIncidentViewModelDelegate createIncidentViewModelDelegate);
}
