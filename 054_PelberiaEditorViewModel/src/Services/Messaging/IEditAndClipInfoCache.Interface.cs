/*
 * Caches thread subject and edit info: the Try methods read the cache, Request and Ensure fetch
 * asynchronously, and ThreadInfoChanges publishes updates.
 */
namespace Pelberia.Editor.ViewModel.Services.Messaging;

public interface IEditAndClipInfoCache
{
    void Clear();
    Task Load();

    IObservable<ThreadInfoChange> ThreadInfoChanges { get; }
    Task RequestThreadInfo(ThreadKey threadKey);

    bool TryGetThreadSubjectInfo(ThreadKey threadKey, out ThreadSubjectInfo threadSubjectInfo);
    bool TryGetEditInfo(string editId, out EditInfo editInfo);
    Task EnsureEditInfo(string editId);
}
