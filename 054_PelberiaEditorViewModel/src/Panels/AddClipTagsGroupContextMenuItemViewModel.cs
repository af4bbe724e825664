/*
 * Renames the base group menu's search text, watermark, tag items and commands for the view's
 * bindings. Every member passes through to the base class, so all state stays there.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using ReactiveUI;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
/// The popup of one hierarchy's group in a clip's "Add Tags" menu (AddClipTagsGroupContextMenuItemView):
/// the group's checklist under the names the view binds.
/// </summary>
public class AddClipTagsGroupContextMenuItemViewModel : AddClipTagsGroupMenuItemViewModel
{
    public AddClipTagsGroupContextMenuItemViewModel(
        EventTag[] existingTags,
        TagHierarchy hierarchy,
        IEnumerable<TagHierarchy> allHierarchies,
        List<TagDefinition> allTagDefinitions,
        ClipHierarchyContextMenuViewModel parentMenuItem,
        CustomerClipRowBaseViewModel[] parentClips)
        : base(existingTags, hierarchy, allHierarchies, allTagDefinitions, parentMenuItem, parentClips)
    {
        // SearchText has no storage of its own, so its change notice is raised whenever
        // AddNewTagText changes. WhenAnyValue also emits the current value when subscribing, so
        // one notice is raised during construction.
        this.WhenAnyValue(x => x.AddNewTagText).Subscribe(_ => this.RaisePropertyChanged(nameof(SearchText)));
    }

    /// <summary>
    /// Reads and writes AddNewTagText, so typing here filters the same way as the base class's
    /// add-new text.
    /// </summary>
    public string SearchText
    {
        get => AddNewTagText;
        set => AddNewTagText = value;
    }

    public string Watermark => AddNewWaterMark;

    public ObservableCollection<AddClipTagContextMenuItemViewModel> Items => TagMenuItems;

    public ReactiveCommand<Unit, Unit> AddNewTagCommand => AddNewQuickUserTagCommand;

    public ReactiveCommand<string, Unit> AddFromLibraryCommand => AddTagsFromHierarchyCommand;
}
