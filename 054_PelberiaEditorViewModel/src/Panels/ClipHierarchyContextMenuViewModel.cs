/*
 * Builds the right-click menu for one or more selected clips in a content panel. The menu holds
 * edit, messaging, clipboard, tagging, flag, cue, export and delete entries; each is gated by
 * panel capabilities and carries a hotkey from the app action service. Menu building is chained
 * after the inherited initialization task, because the tagging submenus read hierarchies and tag
 * definitions. The Add Tags submenu offers one group per taggable hierarchy plus a tagging library
 * picker that writes the picked tags to every selected clip. The Remove Tags submenu lists the
 * removable tags of a single clip and shrinks as tags are removed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows.Input;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Client.Skia.Services;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.ViewModel.Abstract;
using LanvaLix.Tagging;
using ReactiveUI;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Panels;

public class ClipHierarchyContextMenuViewModel : ClipBaseContextMenuViewModel
{
    /// <summary>
    /// Passed with each hierarchy group so the group is presented through this named view rather
    /// than as plain child items.
    /// </summary>
    private const string AddClipTagsGroupContextMenuItemViewName = "AddClipTagsGroupContextMenuItemView";

    /// <summary>
    /// Set in InitializeHierarchies; this hierarchy gets an Add Tags group even when it is not
    /// editable.
    /// </summary>
    private TagHierarchy? _otherHierarchy;
    /// <summary>
    /// Parent of the Remove Tags submenu, kept so the remove commands can prune its children; it
    /// stays null when several clips are selected or tags cannot be edited.
    /// </summary>
    private ContextMenuItemViewModel? _removeUserTagsMenuItem;
    /// <summary>
    /// Holds the initialization task as it was before menu building was chained on, so
    /// InitializeMenuItems can await just that part.
    /// </summary>
    private Task _initializeHierarchiesTask;
    /// <summary>
    /// Rebuilt from the repository each time the tagging library is opened.
    /// </summary>
    private TagHierarchyContainerViewModel? _tagDefinitionsHierarchy;
    private readonly ITagPicker _tagPicker;
    private readonly IAppActionService _appActionService;

    public ClipHierarchyContextMenuViewModel(ContentPanelBaseViewModel panelContent,
        CustomerClipRowBaseViewModel[] parentClips,
        bool includeUserTagsInTitle,
        IDataAggregator dataAggregator,
        IUserContext userContext,
        ITagHierarchyRepository tagHierarchyRepository,
        IMvvmManager mvvmManager,
        IEventManager eventManager,
        IScopeAccessProvider scopeAccessProvider,
        ITagPicker tagPicker,
        IAppActionService appActionService,
        IMediaControlStateProvider controlState)
        : base(panelContent, parentClips, dataAggregator, userContext, tagHierarchyRepository, mvvmManager, eventManager, scopeAccessProvider, controlState, appActionService)
    {
        _tagPicker = tagPicker;
        // The service is also handed to the base class; here it serves the hotkey lookups, and a
        // null value fails at construction.
        _appActionService = appActionService ?? throw new ArgumentNullException(nameof(appActionService));

        // The tab name is captured now, so the string passed when the command executes is ignored.
        AddTagsFromHierarchyCommand = CreateAddTagsFromHierarchyCommand("Synergy Site");
        // Can-execute tracks HasTaggingPermission through WhenAnyValue; DisposeWith ties the
        // command's lifetime to Disposables.
        RemoveTagCommand = ReactiveCommand.CreateFromTask<EventTag>(RemoveTag_Execute, this.WhenAnyValue(x => x.HasTaggingPermission))
            .DisposeWith(Disposables);

            
        RemoveAllTagsCommand = new AsyncCommand(RemoveAllTags_Execute, () => HasTaggingPermission);

        // Does nothing when run; it gives the Add Tags parent item a command whose can-execute
        // follows HasTaggingPermission.
        AddTagsDummyCommand = _mvvmManager.CreateCommand(() => { }, () => HasTaggingPermission);

        // Hierarchies must be created prior to loading 
        // any of the track items menu items

        _initializeHierarchiesTask = InitializationTask;
        // The captured task must be assigned before InitializeMenuItems is called, since that
        // method awaits the field as soon as it starts and a null field would throw there. The
        // combined task completes only when both have finished.
        InitializationTask = Task.WhenAll(_initializeHierarchiesTask, InitializeMenuItems());
    }

    public ReactiveCommand<string, Unit> AddTagsFromHierarchyCommand { get; }
    public ReactiveCommand<EventTag, Unit> RemoveTagCommand { get; }
    public ObservableCollection<ContextMenuItemViewModel> RootUserTagsMenuItems { get; } = new ObservableCollection<ContextMenuItemViewModel>();
    public ObservableCollection<ContextMenuItemViewModel> TagGroupsMenuItems { get; } = new ObservableCollection<ContextMenuItemViewModel>();
    public ICommand RemoveAllTagsCommand { get; }
    private ICommand AddTagsDummyCommand { get; }

    protected override async Task InitializeHierarchies()
    {
        // Base loading runs first; the Other hierarchy is then picked from the loaded set, and the
        // site hierarchies returned with it are discarded.
        await base.InitializeHierarchies();
        var (other, _) = await GetTagDefinitionHierarchies();
        _otherHierarchy = other;
    }

    private async Task InitializeMenuItems()
    {
        await _initializeHierarchiesTask;
        // Edit appears only when the panel exposes an edit command and its playlist type allows
        // edits.
        if (_panelContent.SelectionEditCommand is not null && _panelContent.PlaylistType.CanEdit)
        {
            RootMenuItems.Add(new ContextMenuItemViewModel(
                Strings.EditMenu,
                _panelContent.SelectionEditCommand,
                hotKey: _appActionService.TryGetHotkeyForAppAction(ActionKeys.ClipInElasticTimeline))
            {
                IconResourceName = "Edit",
            });
        }

        // Shown only for exactly one selected item; zero or several selected items skip it.
        if (_panelContent.GetSelectedItems().ToArray().Length == 1)
        {
            RootMenuItems.Add(new ContextMenuItemViewModel("New message...", NewMessageCommand, hotKey: _appActionService.TryGetHotkeyForAppAction(ActionKeys.AddNewMessage))
            {
                IconResourceName = "ChatNew",
            });
        }

        // Splitters are added unconditionally between groups, so a skipped conditional group can
        // leave two of them adjacent.
        RootMenuItems.Add(ContextMenuItemViewModel.Splitter);

        AddClipboardMenuItems();

        RootMenuItems.Add(ContextMenuItemViewModel.Splitter);

        // Both tag submenus depend on this check, so without tag editing neither
        // _removeUserTagsMenuItem nor TagGroupsMenuItems is filled.
        if (_panelContent.CanEditTags())
        {
            InitializeAddTagMenuItems();
            InitializeRemoveTagMenuItems();
        }

        if (_panelContent.CanToggleFlagClips())
        {
            RootMenuItems.Add(new ContextMenuItemViewModel("Flag Clip", ToggleFlagClipsCommand,
                hotKey: _appActionService.TryGetHotkeyForAppAction(ActionKeys.FlagClip)));
        }

        if (_panelContent.CanMarkAsUnwatched())
        {
            RootMenuItems.Add(new ContextMenuItemViewModel("Mark as Unwatched", MarkAsUnwatchedCommand));
        }

        RootMenuItems.Add(ContextMenuItemViewModel.Splitter);
        
        RootMenuItems.Add(new ContextMenuItemViewModel("Cue Start", CueCommand, CuePosition.Start,
            hotKey: _appActionService.TryGetHotkeyForAppAction(ActionKeys.CueStart)));
        RootMenuItems.Add(new ContextMenuItemViewModel("Cue End", CueCommand, CuePosition.End,
            hotKey: _appActionService.TryGetHotkeyForAppAction(ActionKeys.CueEnd)));
        
        RootMenuItems.Add(new ContextMenuItemViewModel(Strings.AddClipToEdit, AddToDestinationCommand,
            hotKey: _appActionService.TryGetHotkeyForAppAction(ActionKeys.AddClipToEdit)));
        
        RootMenuItems.Add(ContextMenuItemViewModel.Splitter);
        
        RootMenuItems.Add(new ContextMenuItemViewModel(Strings.ExportMenu, ExportCommand,
            hotKey: _appActionService.TryGetHotkeyForAppAction(ActionKeys.ExportClip)));
        
        RootMenuItems.Add(ContextMenuItemViewModel.Splitter);

        RootMenuItems.Add(new ContextMenuItemViewModel("Delete", DeleteCommand, hotKey: _appActionService.TryGetHotkeyForAppAction(ActionKeys.DeleteClip))
        {
            IconResourceName = "TrashBin",
        });

        // Runs once every group is in place, so it can tidy splitters left adjacent by skipped
        // groups.
        ContextMenuItemViewModel.RemoveRedundantSplitters(RootMenuItems);
    }

    /// <summary>
    /// The "Add Tags" submenu: one group per hierarchy the user tags into (the editable ones and
    /// the "Other" hierarchy), each a checklist of its tags shown in its own popup view, then the
    /// tagging library.
    /// </summary>
    private void InitializeAddTagMenuItems()
    {
        // Tags from every selected clip are flattened into one array that is shared by all the
        // groups.
        var existingTags = _parentClips.SelectMany(c => c.Tags).ToArray();
        var groups = TagGroupsMenuItems;
        // Distinct keeps a hierarchy that appears more than once in the filtered sequence from
        // producing two groups.
        foreach (var hierarchy in _allHierarchies!.Where(h => h.IsEditable || h == _otherHierarchy).Distinct())
        {
            var group = new AddClipTagsGroupContextMenuItemViewModel(existingTags, hierarchy, _allHierarchies!, _allTagDefinitions!, this, _parentClips)
            {
                AddTagsFromHierarchyCommand = AddTagsFromHierarchyCommand,
            };
            // Initialize runs before DisplayName is read; a null display name falls back to the
            // hierarchy's own name.
            group.Initialize();
            groups.Add(new CustomChildContentContextMenuItemViewModel(group.DisplayName ?? hierarchy.Name, AddClipTagsGroupContextMenuItemViewName, group));
        }

        groups.Add(ContextMenuItemViewModel.Splitter);
        groups.Add(new ContextMenuItemViewModel("Tagging Library...", AddTagsFromHierarchyCommand));
        // The children are the TagGroupsMenuItems instance itself, so the same collection backs
        // both the submenu and the public property.
        var addTagsMenuItem = new ContextMenuItemViewModel("Add Tags", AddTagsDummyCommand, children: groups);
        RootMenuItems.Add(addTagsMenuItem);
        // The same item instance is placed in both lists.
        RootUserTagsMenuItems.Add(addTagsMenuItem);
    }

    /// <summary>
    /// The "Other" hierarchy and the site hierarchies, from the hierarchies loaded for this menu.
    /// </summary>
    private Task<(TagHierarchy? Other, TagHierarchy[] SiteHierarchies)> GetTagDefinitionHierarchies()
    {
        // Falls back to the repository when hierarchies are not loaded yet; the work is
        // synchronous and is returned as an already completed task.
        var hierarchies = (_allHierarchies ?? _tagHierarchyRepository.Get()).ToArray();
        return Task.FromResult((hierarchies.GetOtherHierarchy(), hierarchies.GetAllSynergySiteHierarchies().ToArray()));
    }

    private void InitializeRemoveTagMenuItems()
    {
        // With more than one clip there is no Remove Tags submenu and _removeUserTagsMenuItem
        // stays null.
        if (_parentClips.Length > 1)
        {
            return;
        }

        // Precondition: at least one parent clip, since First throws on an empty array.
        var tagsOnClip = _parentClips.First().Tags.GetNonSportEventTags();
        var tagsThatCanBeRemoved = new List<EventTag>();
        foreach (var tag in tagsOnClip)
        {
            var hierarchy = _allHierarchies.FirstOrDefault(h => h.Id == tag.TagHierarchyId);
            var tagDef = _allTagDefinitions.FirstOrDefault(h => h.Id == tag.NodeId);

            // A tag is dropped only when both lookups succeed and both are restrictive. For
            // example, a non-editable hierarchy with CanUserSelect false hides the tag, while a
            // missing hierarchy or a missing definition keeps it.
            var isNonRemovableEditableHierarchy = hierarchy is { IsEditable: false } &&
                                                  tagDef?.CanUserSelect == false;
            if (isNonRemovableEditableHierarchy == false)
            {
                tagsThatCanBeRemoved.Add(tag);
            }
        }

        // Entries are sorted by display text after duplicate texts have been disambiguated.
        ObservableCollection<ContextMenuItemViewModel> menuItems = new(tagsThatCanBeRemoved
            .Select(t => new ContextMenuItemViewModel(GetTagDisplayTextConsideringDuplicates(t, tagsThatCanBeRemoved), RemoveTagCommand, t))
            .OrderBy(t => t.Text)
            .ToList());

        // Inserted after sorting so that Remove all and its splitter always stay at the top.
        menuItems.Insert(0, new ContextMenuItemViewModel("Remove all", RemoveAllTagsCommand));
        menuItems.Insert(1, ContextMenuItemViewModel.Splitter);
        var removeUserTagsMenuItem = new ContextMenuItemViewModel("Remove Tags", null, children: menuItems);
        RootMenuItems.Add(removeUserTagsMenuItem);
        RootUserTagsMenuItems.Add(removeUserTagsMenuItem);
        _removeUserTagsMenuItem = removeUserTagsMenuItem;
        // The submenu is still added when nothing is removable, but it is disabled.
        _removeUserTagsMenuItem.IsEnabled = tagsThatCanBeRemoved.Any();
    }

    private string GetTagDisplayTextConsideringDuplicates(EventTag tag, IEnumerable<EventTag> existingTags)
    {
        // Rescans the whole list for every tag, so building the submenu is quadratic in the number
        // of tags.
        if (existingTags.Count(t => t.Text == tag.Text) == 1)
        {
            return tag.Text;
        }

        var tagDefinition = _allTagDefinitions.FirstOrDefault(td => td.Id == tag.NodeId);
        var parentHierarchy = _allHierarchies.FirstOrDefault(h => h.Id == tag.TagHierarchyId);
        // A missing hierarchy also counts as not editable here. For example, two "Goal" tags
        // become "Goal (Scoring)" when the definition is named Scoring in a non-editable
        // hierarchy, and "Goal (My Tags)" when the hierarchy is editable.
        if (tagDefinition != null && parentHierarchy?.IsEditable != true)
        {
            return $"{tag.Text} ({tagDefinition.Name})";
        }

        if (parentHierarchy != null)
        {
            return $"{tag.Text} ({parentHierarchy.Name})";
        }

        return tag.Text;
    }

    /// <summary>
    /// The "N" format yields 32 hex digits without hyphens, giving each user tag its own node id.
    /// </summary>
    private static EventTag CreateUserTag(string tagText, TagHierarchy hierarchy)
    {
        return new EventTag
        {
            TagHierarchyId = hierarchy.Id,
            IsUserTag = true,
            Text = tagText,
            NodeId = Guid.NewGuid().ToString("N")
        };
    }

    private EventTag[] GetAllDistinctTags()
    {
        // Draws on every item in the panel, not only the selection; tags with blank text are
        // skipped before deduplication.
        return _panelContent.Items.SelectMany(c => c.Tags)
            .Where(t => !string.IsNullOrWhiteSpace(t.Text))
            .Distinct(new DistinctTagComparer(_allHierarchies, false))
            .ToArray();
    }

    private List<AddClipTagContextMenuItemViewModel> GetAllMenuItemParents(AddClipTagContextMenuItemViewModel item)
    {
        var result = new List<AddClipTagContextMenuItemViewModel>();
        // Walks up recursively, so the nearest parent comes first; an item with no parent yields
        // an empty list.
        if (item.Parent != null)
        {
            result.Add(item.Parent);
            result.AddRange(GetAllMenuItemParents(item.Parent));
        }

        return result;
    }

    private List<AddClipTagContextMenuItemViewModel> GetAllMenuItemChildren(AddClipTagContextMenuItemViewModel item)
    {
        var result = new List<AddClipTagContextMenuItemViewModel>();
        // Direct children are added first, then each child's descendants. For example, A with
        // children B and C, where B has D, gives B, C, D. Cast throws if a child is of another
        // type.
        result.AddRange(item.Children.Cast<AddClipTagContextMenuItemViewModel>());

        item.Children.ForEach(c => result.AddRange(GetAllMenuItemChildren(c)));
        return result;
    }

    private AddClipTagContextMenuItemViewModel? GetParentAddTagMenuItem(TagDefinition tagDefinition, TagHierarchy hierarchy,
        EventTag? tag, ObservableCollection<AddClipTagContextMenuItemViewModel> existingItems)
    {
        if (!tagDefinition.HasParent)
        {
            return null;
        }

        // For a user tag, the tag's NodeId is used as the parent id instead of the definition's
        // ParentId.
        var parentId = tag?.IsUserTag == true ? tag.NodeId : tagDefinition.ParentId;

        var parentMenuItem = existingItems.FirstOrDefault(mi => mi.TagDefinition?.Id == parentId);
        // A missing parent is built recursively up its own chain; it is returned whether or not it
        // is visible, but only a visible one is cached in existingItems.
        if (parentMenuItem == null)
        {
            var parentTagDefinition = _allTagDefinitions.FirstOrDefault(td => td.Id == parentId);
            // Most likely a user tag
            parentMenuItem = new AddClipTagContextMenuItemViewModel(parentTagDefinition, hierarchy,
                sourceTag: null,
                parent: GetParentAddTagMenuItem(parentTagDefinition, hierarchy, null, existingItems));
            if (parentMenuItem.IsVisible)
            {
                existingItems.Add(parentMenuItem);
            }
        }

        return parentMenuItem;
    }

    private async Task RemoveAllTags_Execute()
    {
        // Acts only on the first parent clip.
        var clip = _parentClips.First();
        var nonSportEventTags = clip.Tags.GetNonSportEventTags().ToList();
        if (nonSportEventTags.Count == 0)
        {
            return;
        }

        // Each tag is taken off the clip in memory before the whole list is removed from storage
        // in a single call.
        foreach (var eventTag in nonSportEventTags)
        {
            ((ITaggableContent)clip).RemoveTagInstance(eventTag);
        }

        await _dataAggregator.EventTags.Remove(nonSportEventTags);
        ((ObservableCollection<ContextMenuItemViewModel>)_removeUserTagsMenuItem!.Children).Clear();
        // The preceding Clear empties the submenu entirely, including Remove all and its splitter,
        // and the item is then disabled.
        _removeUserTagsMenuItem.IsEnabled = false;
    }

    private async Task RemoveTag_Execute(EventTag tag)
    {
        var parentClip = _parentClips.First();
        var tags = parentClip.Tags.ToList();

        // A tag that is not among the clip's non-sport tags is ignored.
        if (tags.GetNonSportEventTags().Contains(tag))
        {
            var tagsToRemove = new List<EventTag> {tag};
            // Related tags are added when the predicate matches, that is, when their definitions
            // are not user-selectable.
            tagsToRemove.AddRange(tag.GetRelatedTagsForRemove(tags, _allHierarchies.ToList(), tagDef => tagDef?.CanUserSelect == false));
            await RemoveTags((ITaggableContent)parentClip, tagsToRemove);
            var removeMenuItems = (ObservableCollection<ContextMenuItemViewModel>)_removeUserTagsMenuItem!.Children;
            foreach (var tagToRemove in tagsToRemove)
            {
                // Menu entries are matched to removed tags through their CommandParameter.
                var menuItem = _removeUserTagsMenuItem?.Children.FirstOrDefault(mi => mi.CommandParameter == tagToRemove);
                if (menuItem != null)
                {
                    removeMenuItems.Remove(menuItem);
                }
            }

            // The submenu is dropped once no removable tag entries remain in it.
            if (!removeMenuItems.Any(mi => mi.CommandParameter is EventTag))
            {
                RootMenuItems.Remove(_removeUserTagsMenuItem);
            }
        }
    }

    private async Task AddTagsFromHierarchy_Execute(string tabToSelect)
    {
        // A fresh container is built from the repository each time the library opens.
        _tagDefinitionsHierarchy = TagHierarchyContainerViewModel.Create(_tagHierarchyRepository);

        var (dialogResult, tagDefinitions) = await _tagPicker.PickTags(_tagDefinitionsHierarchy, "Tagging Library", tabToSelect: tabToSelect);
        // A cancelled dialog or an empty pick returns without changing any clip.
        if (!dialogResult || !tagDefinitions.Any())
        {
            return;
        }

        // One picked definition can resolve to several tags, and all of them are flattened into
        // one array.
        var dialogTags = tagDefinitions.SelectMany(td => td.ResolveTags()).ToArray();

        foreach (var clip in _parentClips)
        {
            // The Select is deferred, so CreateNewTag runs per clip when TryAddTags enumerates it;
            // clips are processed one after another.
            var tagsToAdd = dialogTags.Select(td => CreateNewTag(clip, td.Tag, td.HierarchyId, td.NodeId, td.IsSubTag));
            await TryAddTags(clip, tagsToAdd);
        }
    }

    private ReactiveCommand<string, Unit> CreateAddTagsFromHierarchyCommand(string tabToSelect)
    {
        // The command's parameter is discarded in favour of the tab captured here.
        return ReactiveCommand.CreateFromTask<string>(_ => AddTagsFromHierarchy_Execute(tabToSelect), this.WhenAnyValue(x => x.HasTaggingPermission))
            .DisposeWith(Disposables);
    }
}
