using DynamicData;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

/// <summary>
/// The folder tree of one panel, kept in a cache keyed by folder id. Permanent folders (the root
/// and the search folder) are added by the panel and have no model behind them; the first one
/// added is the root that model folders without a parent hang under.
/// </summary>
public abstract class ReadOnlyFolderServiceBase : IReadOnlyFolderService
{
    private readonly List<string> _permanentFolderIds = [];

    protected ReadOnlyFolderServiceBase()
    {
        Folders = FoldersCache.AsObservableCache();
    }

    protected SourceCache<FolderModel, string> FoldersCache { get; } = new(folder => folder.Id);

    public IObservableCache<FolderModel, string> Folders { get; }

    public void AddPermanentFolder(string id, string title)
    {
        if (!_permanentFolderIds.Contains(id))
        {
            _permanentFolderIds.Add(id);
        }

        FoldersCache.AddOrUpdate(new FolderModel(id, _permanentFolderIds.IndexOf(id), title, null!, false, null!));
    }

    /// <summary>
    /// Permanent folders have no model folder: they give null.
    /// </summary>
    public string GetModelFolderId(string folderId)
    {
        return folderId is null || _permanentFolderIds.Contains(folderId) ? null! : folderId;
    }

    public IReadOnlyCollection<FolderModel> GetHierarchyStartingFrom(string folderId)
    {
        var result = new List<FolderModel>();
        var lookup = FoldersCache.Lookup(folderId);
        if (!lookup.HasValue)
        {
            return result;
        }

        var pending = new Queue<FolderModel>();
        pending.Enqueue(lookup.Value);
        while (pending.Count > 0)
        {
            var folder = pending.Dequeue();
            result.Add(folder);
            foreach (var child in FoldersCache.Items.Where(x => x.ParentId == folder.Id && x.Id != folder.Id))
            {
                pending.Enqueue(child);
            }
        }

        return result;
    }

    protected string GetRootPermanentFolderId() => _permanentFolderIds.FirstOrDefault()!;

    protected bool IsPermanentFolder(string folderId) => _permanentFolderIds.Contains(folderId);

    /// <summary>
    /// Replaces the model folders; the permanent folders stay.
    /// </summary>
    protected void LoadFoldersCache(IEnumerable<FolderModel> folderModels)
    {
        FoldersCache.Edit(updater =>
        {
            updater.RemoveKeys(updater.Keys.Where(id => !_permanentFolderIds.Contains(id)).ToList());
            updater.AddOrUpdate(folderModels);
        });
    }

    protected IReadOnlyList<FolderModel> GetOrderedSiblings(string parentId)
    {
        return FoldersCache.Items
            .Where(x => x.ParentId == parentId && !_permanentFolderIds.Contains(x.Id))
            .OrderBy(x => x.Order)
            .ToList();
    }

    protected int GetNextOrder(string parentId)
    {
        var siblings = GetOrderedSiblings(parentId);
        return siblings.Count == 0 ? 0 : siblings.Max(x => x.Order) + 1;
    }
}
