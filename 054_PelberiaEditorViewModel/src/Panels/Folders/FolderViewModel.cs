using System.Collections.ObjectModel;
using System.Windows.Input;
using DynamicData.Kernel;
using ReactiveUI;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

/// <summary>
/// One folder of a folder tree. The root folder takes drops (moving items out of every folder) but
/// is never dragged, renamed or deleted; the search folder lists everything and takes no drops.
/// </summary>
public class FolderViewModel : ReactiveObject
{
    private string _name;
    private bool _isExpanded;
    private bool _isEditing;
    private double _verticalScrollOffset;

    public FolderViewModel(FolderModel model, Optional<FolderViewModel> parent, bool isRoot, bool isSearch)
    {
        Model = model;
        Parent = parent;
        IsRoot = isRoot;
        IsSearch = isSearch;
        _name = model.Name;
    }

    public FolderModel Model { get; internal set; }

    public string Id => Model.Id;

    public Optional<FolderViewModel> Parent { get; internal set; }

    public ObservableCollection<FolderViewModel> Folders { get; } = [];

    public bool IsRoot { get; }

    public bool IsSearch { get; }

    public string Name
    {
        get => _name;
        set => this.RaiseAndSetIfChanged(ref _name, value);
    }

    public bool IsExpanded
    {
        get => _isExpanded;
        set => this.RaiseAndSetIfChanged(ref _isExpanded, value);
    }

    public bool IsEditing
    {
        get => _isEditing;
        set => this.RaiseAndSetIfChanged(ref _isEditing, value && CanEdit);
    }

    /// <summary>The list's scroll position while this folder is selected.</summary>
    public double VerticalScrollOffset
    {
        get => _verticalScrollOffset;
        set => this.RaiseAndSetIfChanged(ref _verticalScrollOffset, value);
    }

    public bool CanDelete => Model.CanDelete;

    public bool CanEdit => Model.CanDelete;

    public bool CanDrag => Model.CanDelete;

    public bool CanDropEditInto => !IsSearch;

    public ICommand? SelectAndExecuteAddNewFolderCommand { get; set; }

    /// <summary>Expands every folder above this one, so that it shows in the tree.</summary>
    public void ExpandAllParents()
    {
        for (var parent = Parent; parent.HasValue; parent = parent.Value.Parent)
        {
            parent.Value.IsExpanded = true;
        }
    }
}
