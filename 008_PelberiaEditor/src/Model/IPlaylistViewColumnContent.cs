/*
 * Combines the content, playback, ordering, chat and property-change contracts with the text that
 * each playlist grid column shows for one entry. That text covers tag summaries split by kind,
 * play type and call, segment, group title and position, along with the entry's game.
 */
using Pelberia.Client.Controls.Avalonia;
using Pelberia.Editor.Model.Content.Interfaces;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using System.ComponentModel;

namespace Pelberia.Editor.Model
{
    public interface IPlaylistViewColumnContent : IPlaylistViewColumnSelectorSource, IMediaContent, IPlaybackContent, IPlaybackRange, Interfaces.IOrdered, INotifyPropertyChanged, Interfaces.IChat
    {
        string SimpleTextOverlay { get; }

        IEnumerable<EventTag> Tags { get; }

        string TagsInfo { get; }

        string SportTagsInfo { get; }

        string NonSportTagsInfo { get; }

        string TeamTagsInfo { get; }

        string PlayerTagsInfo { get; }

        string ResultTagsInfo { get; }

        string PlayTypeInfo { get; }

        string PlayCallInfo { get; }

        string SegmentName { get; }

        GameRef GameRef { get; }

        IPlaylistViewColumnContent ThisClip { get; }

        GridGroupKey GroupParent { get; }

        string GroupTitle { get; }

        string Position { get; }
    }
}
