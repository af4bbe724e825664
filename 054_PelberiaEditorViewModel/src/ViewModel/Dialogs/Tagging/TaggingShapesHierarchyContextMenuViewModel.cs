/*
 * Builds the tagging context menu for a selected, taggable shape on the tagging canvas. It adds
 * one group of checkable tag items per visible tag category, a Set Tags entry, a Set From
 * Hierarchy entry that closes the menu and opens the hierarchy dialog, and a command that unchecks
 * every tag. Each group view model is stored as the DataContext of an entry in
 * TagGroupsContextMenuItems, and TagGroupMenuItems casts these back for the unselect command and
 * for disposal. Quickly typed tags go into the category keyed by OtherKey, and its group is
 * created on demand even while it has no items.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Editor.Infrastructure.Mvvm;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging.ContextMenu;
using Pelberia.Data.Utils;
using Pelberia.Editor.Infrastructure.Events;
using System.Reactive.Disposables;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.ViewModel.Events;
using Pelberia.Client.Controls.Skia.ViewModels;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging;

public sealed class TaggingShapesHierarchyContextMenuViewModel : TaggingShapesBaseContextMenuViewModel
{
    public ICommand AddFromHierarchyCommand { get; private set; }
    public IDelegateCommand UnselectAllTagsCommand { get; private set; }

    /// <summary>
    /// The cast holds because AddGroupTagsMenu adds only entries whose DataContext is a
    /// TaggingCanvasTagsGroupMenuItemViewModel or its player subclass.
    /// </summary>
    public IEnumerable<TaggingCanvasTagsGroupMenuItemViewModel> TagGroupMenuItems =>
        TagGroupsContextMenuItems.Select(mi => (TaggingCanvasTagsGroupMenuItemViewModel)mi.DataContext);

    public ObservableCollection<CustomChildContentContextMenuItemViewModel> TagGroupsContextMenuItems { get; } = new();

    public TaggingShapesHierarchyContextMenuViewModel(
        SharedHotkeyTaggingCanvasViewModel taggingCanvas,
        InfrastructureBroker infrastructureBroker,
        AppBroker appBroker,
        SkiaSharp.SKPoint location)
        : base(taggingCanvas, infrastructureBroker, appBroker, location)
    {
        InitializeMenuItems();
    }

    private void RefreshCommands()
    {
        this.InvalidateCommands(
            UnselectAllTagsCommand
        );
    }

    /// <summary>
    /// Returns false, adding nothing, unless the shape from SelectSingleOrDefault implements
    /// IWithShapeConfiguration and reports IsTaggable.
    /// </summary>
    protected override bool TryInitializeTagMenuItems()
    {
        var firstSelectedShape = _selectedShapes.SelectSingleOrDefault();
        if (firstSelectedShape is not IWithShapeConfiguration { } sc || !sc.IsTaggable())
        {
            return false;
        }

        // The command is created before the Set From Hierarchy item below, which takes it.
        AddFromHierarchyCommand = _mvvmManager.CreateCommand(DoAddFromHierarchy);

        // reset ALL tags
        _taggingCanvas.TaggingHierarchy.Reset();

        // The matching action's key is passed to the Set From Hierarchy item; it is null when no
        // AddCustomTags action exists.
        var addCustomTagsAppAction = _appActionService.Actions.FirstOrDefault(a => a.ActionKey == ActionKeys.AddCustomTags);

        // Categories whose model is hidden get no group, and AddGroupTagsMenu also drops visible
        // categories that end up with no tag items.
        foreach (var rootHierarchy in _taggingCanvas.TaggingHierarchy.TagCategories.Where(tc => tc.Model.IsVisible))
        {
            AddGroupTagsMenu(rootHierarchy);
        }

        RootMenuItems.Add(new ContextMenuItemViewModel(Strings.SetTags, null, null,
            "TaggingCanvasTagsContextMenuItemView", isEnabled: true));

        RootMenuItems.Add(new ContextMenuItemViewModel(Strings.SetFromHierarchy, AddFromHierarchyCommand, null, null,
            addCustomTagsAppAction?.Key, true));

        // CanExecute is true while any item in any group is checked.
        UnselectAllTagsCommand = _mvvmManager.CreateCommand(UnselectAllTags,
            () => TagGroupMenuItems.SelectMany(hg => hg.TagMenuItems).Any(t => t.IsChecked));

        // Changes to the canvas tag configuration re-query that CanExecute state; the subscription
        // is registered in Disposables.
        _taggingCanvas.TagsConfiguration.Tags
            .WhenAnyValue(t => t.Value)
            .Subscribe(_ => { UnselectAllTagsCommand.RaiseCanExecuteChanged(); })
            .DisposeWith(Disposables);

        return true;
    }

    /// <summary>
    /// Uses the player group variant for the category named PlayerKey. An empty group is disposed
    /// and null is returned unless allowEmpty is set, so callers passing false may get null back.
    /// </summary>
    private CustomChildContentContextMenuItemViewModel AddGroupTagsMenu(
        TagHierarchyViewModel tagHierarchy, bool allowEmpty = false)
    {
        CustomChildContentContextMenuItemViewModel res = null;

        TaggingCanvasTagsGroupMenuItemViewModel tagsMenu;
        if (tagHierarchy.Model.Name == TaggingCanvasHierarchyUpdater.PlayerKey)
        {
            tagsMenu = new TaggingCanvasPlayerTagsGroupMenuItemViewModel(tagHierarchy, _taggingCanvas);
        }
        else
        {
            tagsMenu = new TaggingCanvasTagsGroupMenuItemViewModel(tagHierarchy, _taggingCanvas);
        }

        tagsMenu.Initialize();
        if (tagsMenu.TagMenuItems.Any() || allowEmpty)
        {
            res = new CustomChildContentContextMenuItemViewModel(tagsMenu.DisplayName,
                "TaggingCanvasTagsGroupContextMenuItemView", tagsMenu);
            TagGroupsContextMenuItems.Add(res);
        }
        else
        {
            tagsMenu.Dispose();
        }
        
        return res;
    }

    /// <summary>
    /// Blank text is ignored. The group entry whose text matches the OtherKey category name is
    /// reused, or created even though it is empty. An existing item whose EditableSubTag equals the
    /// typed text is reused before a new empty tag is added, so typing the same text twice checks
    /// one tag rather than creating two.
    /// </summary>
    protected override void DoAddNewQuickUserTag()
    {
        if (string.IsNullOrWhiteSpace(AddNewTagText))
        {
            return;
        }

        var userTagsHierarchy = _taggingCanvas.TaggingHierarchy.TagCategories
            .FirstOrDefault(tc => tc.Name == TaggingCanvasHierarchyUpdater.OtherKey);

        var tagsMenu = TagGroupsContextMenuItems
            .FirstOrDefault(mi => mi.Text == userTagsHierarchy.Name);

        if (tagsMenu == null)
        {
            tagsMenu = AddGroupTagsMenu(userTagsHierarchy, true);
        }

        var tagsMenuVm = (TaggingCanvasTagsGroupMenuItemViewModel)tagsMenu.DataContext;

        var tagMi = tagsMenuVm.TagMenuItems.FirstOrDefault(mi =>
            mi.TagDefinition.EditableSubTag == AddNewTagText);

        // now add
        if (tagMi == null)
        {
            tagMi = tagsMenuVm.AddTagMenuItemForEditableTags(
                userTagsHierarchy.AddNewEmptyTag(AddNewTagText));
        }

        // The text is cleared after checking the item, and RefreshCommands then re-evaluates the
        // unselect command now that a tag is checked.
        tagMi.IsChecked = true;
        AddNewTagText = null;

        RefreshCommands();
    }

    /// <summary>
    /// The menu is closed before the hierarchy dialog command runs; the subscription to that
    /// command's observable is registered in Disposables.
    /// </summary>
    private void DoAddFromHierarchy()
    {
        RaiseCloseRequest();
        _taggingCanvas.ShowTagsHierarchyCommand.Execute()
            .Subscribe()
            .DisposeWith(Disposables);
    }

    /// <summary>
    /// ResetAddNewTag runs first. The checked items are copied with ToList before unchecking, so
    /// the loop does not enumerate a query whose results change as IsChecked flips.
    /// </summary>
    private void UnselectAllTags()
    {
        ResetAddNewTag();

        foreach (var tag in TagGroupMenuItems.SelectMany(hi => hi.TagMenuItems).Where(mi => mi.IsChecked).ToList())
        {
            tag.IsChecked = false;
        }
    }

    /// <summary>
    /// The group view models were created by this menu in AddGroupTagsMenu, so they are disposed
    /// here before the base dispose.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        foreach (var hg in TagGroupMenuItems)
        {
            hg.Dispose();
        }

        base.Dispose(disposing);
    }
}
