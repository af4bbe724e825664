/*
 * Models one checkable node of a tag context menu tree, holding the tag definition, the hierarchy
 * and an optional existing tag. Checking a node also checks its ancestors, and unchecking it
 * clears all its descendants. Only the node whose setter is called raises IsCheckedChangedByUser.
 */
using Pelberia.Editor.ViewModel.Extensions;
using LanvaLix.Tagging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ReactiveUI;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;

namespace Pelberia.Editor.ViewModel.Panels;

public class AddClipTagContextMenuItemViewModel : ReactiveUI.ReactiveObject
{
    private bool _isChecked;

    public event EventHandler<EventArgs> IsCheckedChangedByUser;
    public List<EventTag> AddedTags { get; private set; } = new List<EventTag>();

    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            // The event fires on every set, even when the value is unchanged, while the property
            // change notification is raised only on a real change.
            SetIsCheckedWithoutRaisingChangedByUserEvent(value);
            IsCheckedChangedByUser?.Invoke(this, EventArgs.Empty);
        }
    }

    public string DisplayText { get; protected set; }

    public TagDefinition TagDefinition { get; }
    public TagHierarchy TagHierarchy { get; }
    public AddClipTagContextMenuItemViewModel Parent { get; }
    public ObservableCollection<AddClipTagContextMenuItemViewModel> Children { get; }
    public EventTag SourceTag { get; }
    public string FinalTagText => SourceTag?.Text ?? TagDefinition.Name;
    public bool IsVisible => TagDefinition?.CanUserSelect ?? true;

    public AddClipTagContextMenuItemViewModel(TagDefinition tagDefinition, TagHierarchy tagHierarchy, EventTag sourceTag, AddClipTagContextMenuItemViewModel parent)
    {
        this.TagDefinition = tagDefinition;
        this.Parent = parent;
        this.TagHierarchy = tagHierarchy;
        this.SourceTag = sourceTag;
        this.Children = new ObservableCollection<AddClipTagContextMenuItemViewModel>();

        // Each node adds itself to its parent's Children, so the tree is built by constructing
        // children after their parent.
        if (this.Parent != null)
        {
            this.Parent.Children.Add(this);
        }

        // Without a source tag, the tag definition name is shown.
        DisplayText = sourceTag != null ? sourceTag.GetTagFullPath(TagHierarchy, false) : TagDefinition?.Name;
        // For hierarchies with multiple editable entries, only a user tag shows its own text, and
        // every other node gets a null DisplayText.
        if (TagHierarchy.HasTagsWithMultipleEditableEntries)
        {
            DisplayText = SourceTag != null && SourceTag.IsUserTag ? SourceTag.Text : null;
        }
    }

    /// <summary>
    /// Recurses without raising IsCheckedChangedByUser: true climbs the Parent chain to the root,
    /// and false descends through all Children.
    /// </summary>
    protected virtual void SetIsCheckedWithoutRaisingChangedByUserEvent(bool value)
    {
        this.RaiseAndSetIfChanged(ref _isChecked, value, nameof(IsChecked));
        if (value && Parent != null)
        {
            Parent.SetIsCheckedWithoutRaisingChangedByUserEvent(value);
        }
        if (!value)
        {
            Children.ForEach(c => c.SetIsCheckedWithoutRaisingChangedByUserEvent(false));
        }
    }
}
