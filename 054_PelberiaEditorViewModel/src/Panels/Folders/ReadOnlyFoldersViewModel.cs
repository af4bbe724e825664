/*
 * Keeps a tree of folder view models in step with the folder service's cache, and tells the list
 * beside it when to show the current folder again. Each change from the cache runs RebuildTree,
 * which reuses view models by id, relinks parents and children from each model's ParentId and
 * Order, and clears the selection if its folder is gone. Any change of selection fires
 * RefreshEditsRequested.
 */
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Subjects;
using System.Windows.Input;
using DynamicData;
using DynamicData.Kernel;
using ReactiveUI;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

/// <summary>
/// The folder tree beside a panel's list, built from the folder service's cache. Folder view
/// models are kept by id across changes, so a selection or an expanded folder survives a reload.
/// Choosing another folder asks the panel to refresh its list.
/// </summary>
public class ReadOnlyFoldersViewModel : ReactiveObject, IDragDropTargetProvider, Interfaces.IContextMenuProvider, IDisposable
{
    private readonly IReadOnlyFolderService _folderService;
    private readonly FolderViewModelFactory _folderViewModelFactory;
    /// <summary>
    /// View models by folder id. Entries outlive rebuilds, so their expanded and selected state is
    /// kept; only ids gone from the cache are removed.
    /// </summary>
    private readonly Dictionary<string, FolderViewModel> _folders = new();
    private readonly Subject<Unit> _refreshEditsRequested = new();
    private readonly IDisposable _foldersSubscription;
    private FolderViewModel? _selectedFolder;
    private bool _canShowInfoDialog;

    public ReadOnlyFoldersViewModel(string description, IReadOnlyFolderService folderService,
        FolderViewModelFactory folderViewModelFactory, IEnumerable<ContextMenuItemViewModel> contextMenuItemViewModels)
    {
        Description = description;
        _folderService = folderService;
        _folderViewModelFactory = folderViewModelFactory;
        ContextMenuItems = contextMenuItemViewModels;
        // Every change set rebuilds the whole tree instead of applying the single change.
        _foldersSubscription = folderService.Folders.Connect().Subscribe(_ => RebuildTree());
    }

    public string Description { get; }

    public IEnumerable<ContextMenuItemViewModel> ContextMenuItems { get; }

    /// <summary>The folder tree's context menu shows the panel's folder items.</summary>
    IEnumerable<ContextMenuItemViewModel> Interfaces.IContextMenuProvider.MenuItems => ContextMenuItems;

    bool Interfaces.IContextMenuProvider.CanShowMenu => ContextMenuItems?.Any() == true;

    public ObservableCollection<FolderViewModel> RootFolders { get; } = [];

    public FolderViewModel? SelectedFolder
    {
        get => _selectedFolder;
        set
        {
            // The reference check stops a reassignment of the same folder from firing another
            // refresh.
            if (ReferenceEquals(_selectedFolder, value))
            {
                return;
            }

            this.RaiseAndSetIfChanged(ref _selectedFolder, value);
            RefreshCurrentFolder();
        }
    }

    /// <summary>Fires when the list beside the tree should show the current folder again.</summary>
    public IObservable<Unit> RefreshEditsRequested => _refreshEditsRequested;

    public bool CanShowInfoDialog
    {
        get => _canShowInfoDialog;
        set => this.RaiseAndSetIfChanged(ref _canShowInfoDialog, value);
    }

    public ICommand? ShowInfoDialogCommand { get; init; }

    public object? ShowInfoDialogCommandParameter { get; init; }

    public IInfoBubbleProvider? InfoBubbleProvider { get; init; }

    public ICommand? AddNewFolderCommand { get; init; }

    public ICommand? DeleteFolderCommand { get; init; }

    public FolderViewModel? GetFolder(string folderId)
    {
        // A null id gives null here, since a dictionary lookup throws on a null key; RebuildTree
        // relies on this for models with no ParentId.
        return folderId is not null && _folders.TryGetValue(folderId, out var folder) ? folder : null;
    }

    /// <summary>The model id of the selected folder; null for none or for a permanent folder.</summary>
    public string? GetSelectedFolderModelId()
    {
        return SelectedFolder is null ? null : _folderService.GetModelFolderId(SelectedFolder.Id);
    }

    /// <summary>Expands the folder and every folder above it.</summary>
    public void ExpandFolder(string folderId)
    {
        // An unknown id leaves folder null, so nothing is expanded.
        var folder = GetFolder(folderId);
        while (folder is not null)
        {
            folder.IsExpanded = true;
            folder = folder.Parent.HasValue ? folder.Parent.Value : null;
        }
    }

    public void RefreshCurrentFolder()
    {
        _refreshEditsRequested.OnNext(Unit.Default);
    }

    public virtual object? GetDragDropTarget() => null;

    private void RebuildTree()
    {
        var models = _folderService.Folders.Items.ToList();
        var ids = models.Select(x => x.Id).ToHashSet();

        // The keys are copied first because the dictionary cannot change while it is enumerated.
        foreach (var removedId in _folders.Keys.Where(id => !ids.Contains(id)).ToList())
        {
            _folders.Remove(removedId);
        }

        foreach (var model in models)
        {
            if (_folders.TryGetValue(model.Id, out var folder))
            {
                // The existing view model takes the new model in place, so bindings to it stay.
                folder.Model = model;
                folder.Name = model.Name;
            }
            else
            {
                // New view models start without a parent; the linking pass below sets it.
                _folders[model.Id] = _folderViewModelFactory.Create(model, Optional<FolderViewModel>.None);
            }
        }

        // All child lists are emptied so the next pass can re-add every folder without duplicates.
        RootFolders.Clear();
        foreach (var folder in _folders.Values.OrderBy(x => x.Model.Order))
        {
            folder.Folders.Clear();
        }

        // Folders are attached in ascending Model.Order, so every child list ends sorted: siblings
        // with orders 2, 0, 1 are added as 0, 1, 2. A folder whose parent id is null or unknown
        // goes to RootFolders.
        foreach (var folder in _folders.Values.OrderBy(x => x.Model.Order))
        {
            var parent = GetFolder(folder.Model.ParentId);
            folder.Parent = parent is null ? Optional<FolderViewModel>.None : Optional<FolderViewModel>.Create(parent);
            (parent?.Folders ?? RootFolders).Add(folder);
        }

        if (SelectedFolder is not null && !_folders.ContainsKey(SelectedFolder.Id))
        {
            // Clearing through the setter also fires RefreshEditsRequested.
            SelectedFolder = null;
        }
    }

    public void Dispose()
    {
        // The subscription ends first, so no rebuild can push a refresh to the subject after it is
        // disposed.
        _foldersSubscription.Dispose();
        _refreshEditsRequested.Dispose();
        GC.SuppressFinalize(this);
    }
}
