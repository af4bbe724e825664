using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using Avalonia.Threading;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Extensions;
using Pelberia.Client;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Extensions;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Panels;

public partial class AddClipTagsGroupMenuItemViewModel : ReactiveViewModel
{
	protected readonly IEnumerable<TagHierarchy> _allHierarchies;
	private readonly List<TagDefinition> _allTagDefinitions;
	protected readonly ClipHierarchyContextMenuViewModel _parentMenuItem;
	private readonly EventTag[] _existingTags;
	private CustomerClipRowBaseViewModel[] _parentClips;
	protected TagHierarchy _hierarchy;

	public AddClipTagsGroupMenuItemViewModel(
		EventTag[] existingTags,
		TagHierarchy hierarchy,
		IEnumerable<TagHierarchy> allHierarchies,
		List<TagDefinition> allTagDefinitions,
		ClipHierarchyContextMenuViewModel parentMenuItem,
		CustomerClipRowBaseViewModel[] parentClips)
	{
		_existingTags = existingTags;
		_hierarchy = hierarchy;
		_allHierarchies = allHierarchies;
		_allTagDefinitions = allTagDefinitions;
		_parentMenuItem = parentMenuItem;
		_parentClips = parentClips;

		AddNewQuickUserTagCommand = ReactiveCommand.Create(DoAddNewQuickUserTag).DisposeWith(Disposables);
	}

	public ObservableCollection<AddClipTagContextMenuItemViewModel> TagMenuItems { get; } = [];

	public string DisplayName => _hierarchy.PluralName;

	public string AddNewWaterMark => $"New {(_hierarchy.Name == "User Tags" ? "User Tag" : _hierarchy.Name)}";

	[Reactive]
	public partial string AddNewTagText { get; set; }

	public ReactiveCommand<Unit, Unit> AddNewQuickUserTagCommand { get; set; }

	public ReactiveCommand<string, Unit> AddTagsFromHierarchyCommand { get; set; }

	public void Initialize()
	{
		// Natural ordering puts "Tag 2" before "Tag 10".
		GetAllItems().OrderBy(t => t.DisplayText, NaturalStringComparer.Instance).ForEach(TagMenuItems.Add);

		foreach (AddClipTagContextMenuItemViewModel? item in TagMenuItems)
		{
			SubscribeToMenuItemEvents(item);
		}
	}

	/// <summary>
	/// The entries of this group's hierarchy: each definition the user can pick (not for hierarchies
	/// of free-text entries), then each tag of the hierarchy already on the clips, which starts
	/// checked and holds the tags that unchecking removes. Parents are made on the way and listed
	/// when visible. Runs before the entries are subscribed to, so checking here adds no tag.
	/// </summary>
	protected virtual List<AddClipTagContextMenuItemViewModel> GetAllItems()
	{
		List<AddClipTagContextMenuItemViewModel> items = [];

		if (!_hierarchy.HasTagsWithMultipleEditableEntries)
		{
			foreach (TagDefinition definition in _allTagDefinitions.Where(td => td.HierarchyId == _hierarchy.Id && td.CanUserSelect))
			{
				// A definition already made as another entry's parent is not listed twice.
				if (items.Any(i => i.TagDefinition?.Id == definition.Id))
				{
					continue;
				}

				EventTag tag = new()
				{
					TagHierarchyId = _hierarchy.Id,
					IsUserTag = false,
					Text = definition.Name,
					NodeId = definition.Id
				};
				items.Add(new AddClipTagContextMenuItemViewModel(definition, _hierarchy, tag, GetParentAddTagMenuItem(definition, _hierarchy, tag, items)));
			}
		}

		foreach (IGrouping<(string NodeId, string Text), EventTag> sameTags in _existingTags
			         .Where(t => t.TagHierarchyId == _hierarchy.Id)
			         .GroupBy(t => (t.NodeId, t.Text)))
		{
			EventTag tag = sameTags.First();
			AddClipTagContextMenuItemViewModel? item = tag.IsUserTag
				? null
				: items.FirstOrDefault(i => i.TagDefinition?.Id == tag.NodeId);
			if (item is null)
			{
				TagDefinition? definition = _allTagDefinitions.FirstOrDefault(td => td.Id == tag.NodeId);
				item = new AddClipTagContextMenuItemViewModel(definition, _hierarchy, tag,
					definition is null ? null : GetParentAddTagMenuItem(definition, _hierarchy, tag, items));
				items.Add(item);
			}

			item.AddedTags.AddRange(sameTags);
			item.IsChecked = true;
		}

		return items;
	}

	protected void SubscribeToMenuItemEvents(AddClipTagContextMenuItemViewModel addTagMenuItem)
	{
		Observable.FromEventPattern<EventArgs>(h => addTagMenuItem.IsCheckedChangedByUser += h, h => addTagMenuItem.IsCheckedChangedByUser -= h)
			.SubscribeAsync(e => AddTagMenuItems_IsCheckedChangedByUser(e.Sender))
			.DisposeWith(Disposables);
	}

	private AddClipTagContextMenuItemViewModel GetParentAddTagMenuItem(TagDefinition tagDefinition, TagHierarchy hierarchy, EventTag tag, List<AddClipTagContextMenuItemViewModel> existingItems)
	{
		if (!tagDefinition.HasParent)
		{
			return null;
		}

		// A user tag stores its parent in NodeId rather than in the definition's ParentId.
		string parentId = tag?.IsUserTag == true ? tag.NodeId : tagDefinition.ParentId;

		AddClipTagContextMenuItemViewModel? menuItemParent = existingItems.FirstOrDefault(mi => mi.TagDefinition?.Id == parentId);

		if (menuItemParent == null)
		{
			TagDefinition? parentDefinition = _allTagDefinitions.FirstOrDefault(td => td.Id == parentId);

			// Builds missing ancestors recursively so the chain up to the root exists; hidden
			// parents are still linked as Parent but kept out of the listed items.
			menuItemParent = new AddClipTagContextMenuItemViewModel(parentDefinition, hierarchy, null, GetParentAddTagMenuItem(parentDefinition, hierarchy, null, existingItems));

			if (menuItemParent.IsVisible)
			{
				existingItems.Add(menuItemParent);
			}
		}

		return menuItemParent;
	}

	private List<AddClipTagContextMenuItemViewModel> GetAllMenuItemParents(AddClipTagContextMenuItemViewModel item)
	{
		List<AddClipTagContextMenuItemViewModel> result = [];

		if (item.Parent != null)
		{
			result.Add(item.Parent);
			result.AddRange(GetAllMenuItemParents(item.Parent));
		}

		return result;
	}

	private List<AddClipTagContextMenuItemViewModel> GetAllMenuItemChildren(AddClipTagContextMenuItemViewModel item)
	{
		List<AddClipTagContextMenuItemViewModel> result = [];

		result.AddRange(item.Children);

		item.Children.ForEach(c => result.AddRange(GetAllMenuItemChildren(c)));

		return result;
	}

	// tags are ref counted in the multiple select code, so we need to wait to add them and remove them until they're checked/fully unchecked
	// optional is checked => add tags
	// all of the parents of the item are added to the collection of tags to add, if they have not been added already
	// any time tags are to be removed from a selection of clips, it will be all of the children because if the selection was multiselected in the first place, they 
	// must have been previously added at some point
	private async Task AddTagMenuItems_IsCheckedChangedByUser(object sender)
	{
		// Checking a child also tags every ancestor, so parents are collected first; items whose
		// AddedTags is non-empty already hold a tag from this session and are skipped.
		AddClipTagContextMenuItemViewModel checkedItem = (AddClipTagContextMenuItemViewModel)sender;

		if (checkedItem.IsChecked)
		{
			// do not generate a new tag if one already exists, or was already added in this editing session (with null changetype)
			List<AddClipTagContextMenuItemViewModel> menuItemsToAddTagsFor = GetAllMenuItemParents(checkedItem)
				.Concat([checkedItem])
				.Where(mi => mi.AddedTags.Count == 0)
				.ToList();

			foreach (CustomerClipRowBaseViewModel clip in _parentClips)
			{
				List<EventTag> tagsToSave = [];

				foreach (AddClipTagContextMenuItemViewModel? menuItemToAddTagsFor in menuItemsToAddTagsFor)
				{
					List<EventTag> tags = GetTagsToSave(menuItemToAddTagsFor, clip);
					tagsToSave.AddRange(tags);

					// AddedTags is what the unchecked branch removes later, so every tag created
					// for any clip must be recorded against its menu item.
					menuItemToAddTagsFor.AddedTags.AddRange(tags);
				}

				await _parentMenuItem.TryAddTags(clip, tagsToSave);

				// Tags created here have no Id yet; dropping them after each clip keeps AddedTags
				// from holding placeholders, so only tags that were given an Id stay tracked for
				// later removal.
				foreach (AddClipTagContextMenuItemViewModel? item in menuItemsToAddTagsFor) // any new tags that were added because of a parent tag got added now
				{
					foreach (EventTag? newItem in item.AddedTags.Where(t => t.Id == null).ToList())
					{
						item.AddedTags.Remove(newItem);
					}
				}
			}
		}
		else
		{
			// remove tags regardless of whether or not changetype is null - checking will create tags with null changetype and remove them from here
			List<AddClipTagContextMenuItemViewModel> menuItemsToAddTagsFor = GetAllMenuItemChildren(checkedItem) // all of the children (they'll have been added if the parent was checked)
				.Concat(GetAllMenuItemParents(checkedItem).Where(mi => !mi.IsVisible)) // all of the parents that are not visible
				.Concat([checkedItem])
				.Where(mi => mi.AddedTags.Count > 0) // tags that have been added (including ones added in this editing session)
				.ToList();

			// because it's a multiple selection, the event tag may not exist for all clips, so we need to only act on the clips that do have it
			foreach (IGrouping<SportEventRef, EventTag>? clipTagsToRemove in menuItemsToAddTagsFor.SelectMany(mi => mi.AddedTags).GroupBy(t => t.Event, Client.Data.Comparers.SportEventRefEqualityComparer.Instance))
			{
				// Groups are keyed by the clip's event, and each key comes from a tag created for
				// one of the parent clips, so First is expected to find a match.
				CustomerClipRowBaseViewModel clip = _parentClips.First(c => Client.Data.Comparers.SportEventRefEqualityComparer.Instance.Equals(c.EventRef, clipTagsToRemove.Key));

				await _parentMenuItem.RemoveTags((ITaggableContent)clip, clipTagsToRemove);
			}

			// Clearing after removal lets a later check create fresh tags, since the checked
			// branch only adds for items with empty AddedTags.
			menuItemsToAddTagsFor.ForEach(mi => mi.AddedTags.Clear());
		}
	}

	protected virtual List<EventTag> GetTagsToSave(AddClipTagContextMenuItemViewModel checkedItem, CustomerClipRowBaseViewModel clip)
	{
		List<EventTag> result = [];
		// Without a definition, a random id keeps the new tag distinct from any existing node.
		result.Add(_parentMenuItem.CreateNewTag(clip, checkedItem.FinalTagText, checkedItem.TagHierarchy.Id, checkedItem.TagDefinition?.Id ?? Guid.NewGuid().ToString(), checkedItem.SourceTag?.IsUserTag ?? false));

		// Hierarchies with editable entries also get the plain definition name as a second tag
		// when the typed text differs from it.
		if (checkedItem.TagHierarchy.HasTagsWithMultipleEditableEntries && checkedItem.SourceTag != null && checkedItem.TagDefinition != null && checkedItem.SourceTag.Text != checkedItem.TagDefinition.Name)
		{
			result.Add(_parentMenuItem.CreateNewTag(clip, checkedItem.TagDefinition.Name, checkedItem.TagHierarchy.Id, checkedItem.TagDefinition?.Id ?? Guid.NewGuid().ToString(), false));
		}

		return result;
	}

	/// <summary>
	/// Setting IsChecked here goes through the item's own property rather than the user event, so
	/// subscribers that listen only for user changes may not run; the tag is added when the user
	/// toggles it.
	/// </summary>
	protected virtual void AddTagMenuItemForEditableTagsAddCheck(EventTag eventTag, TagDefinition tagDefinition = null)
	{
		AddClipTagContextMenuItemViewModel addClipTagContextMenuItem = new(tagDefinition, _hierarchy, eventTag, null);

		TagMenuItems.Add(addClipTagContextMenuItem);

		SubscribeToMenuItemEvents(addClipTagContextMenuItem);

		addClipTagContextMenuItem.IsChecked = true;
	}

	private void DoAddNewQuickUserTag()
	{
		if (AddNewTagText == null)
		{
			return;
		}

		string text = AddNewTagText;

		if (_hierarchy.Name == "User Tags")
		{
			// Text that fails full-name validation is dropped silently and the entry box keeps its
			// text.
			if (UserTagPrefixedName.GetFullNameValidationError(text) != null)
			{
				return;
			}

			text = UserTagPrefixedName.Normalize(text);
		}

		if (_hierarchy.Name == TaggingCanvasHierarchyUpdater.PlayCallKey)
		{
			// if the user submits a new play call, take it as meaning that there's no subcategory or result
			TagDefinition playCallDefinition = _allTagDefinitions.FirstOrDefault(x => x.Id == "5e456a24cdfb44a81c4b2c0c");

			// A free-text play call needs the plain "Play Call" tag beside it, added once per
			// menu.
			if (!TagMenuItems.Any(x => x.TagDefinition?.Equals(playCallDefinition) == true && x.SourceTag?.IsUserTag == false)) // no "Play Call"
			{
				EventTag eventTag = new()
				{
					TagHierarchyId = _hierarchy.Id,
					IsUserTag = false,
					Text = "Play Call",
					NodeId = "5e456a24cdfb44a81c4b2c0c"
				};

				AddTagMenuItemForEditableTagsAddCheck(eventTag, playCallDefinition);
			}

			EventTag eventTag2 = new()
			{
				TagHierarchyId = _hierarchy.Id,
				IsUserTag = true,
				Text = text,
				NodeId = "5e456a24cdfb44a81c4b2c0c"
			};

			// The free-text call shares the play call node id, so both tags resolve to the same
			// definition.
			AddTagMenuItemForEditableTagsAddCheck(eventTag2, playCallDefinition);
		}
		else
		{
			EventTag eventTag = new()
			{
				TagHierarchyId = _hierarchy.Id,
				IsUserTag = true,
				Text = text,
				NodeId = Guid.NewGuid().ToString("N")
			};

			AddTagMenuItemForEditableTagsAddCheck(eventTag);
		}

		// Clearing only after a successful add leaves rejected text in place for editing.
		AddNewTagText = null;
	}
}
