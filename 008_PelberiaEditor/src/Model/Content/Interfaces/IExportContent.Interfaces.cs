/*
 * Describes content that can be exported, with its title, comments, optional trim times, id and
 * cache state.
 */
namespace Pelberia.Editor.Model.Content.Interfaces;

public interface IExportContent : IPlaybackRange, ISyncableContent
{
    MediaContentType ContentType { get; }
    string Title { get; }
    string Comments { get; }
    ulong? TrimInTime { get; }
    ulong? TrimOutTime { get; }
    string Id { get; }
    CacheState Cached { get; }
    void FillTagInfo(ITagsInfoProvider tagsInfoProvider);
}

/// <summary>
/// Lets an export tell a group entry apart from a single item.
/// </summary>
public interface IExportGroupableContent : IExportContent
{
    bool IsGroup { get; }
}
