using System.Collections.Concurrent;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Interfaces;
using LanvaLix.Editor;

namespace Pelberia.Editor.Services;

/// <summary>
/// Remembers the last folder selected for each edit type, as the panels announce it; null while
/// none was selected.
/// </summary>
public class SelectedFolderService : ISelectedFolderService
{
    private readonly ConcurrentDictionary<EditType, string> _selected = new();

    public SelectedFolderService(IEventManager eventManager)
    {
        eventManager.GetEvent<SelectedFolderChangedEvent>()
            .Subscribe(args => _selected[args.EditType] = args.SelectedFolderId, ThreadOption.PublisherThread);
    }

    public string GetSelectedFolder(EditType editType) => _selected.TryGetValue(editType, out var folderId) ? folderId : null;
}
