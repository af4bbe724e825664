/*
 * Extends a timeline selection with grouped views of its clip rows: misc, untagged and referenced
 * clips, an array of clips, and a map from each tag to its clips. It also lists the tags that may
 * be deleted; the getters are marked Pure.
 */
using JetBrains.Annotations;
using Pelberia.Editor.ViewModel.Panels;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Interfaces
{
	public interface IExtendedTimelineSelection : ITimelineSelection
	{
        IEnumerable<CustomerClipRowBaseViewModel> MiscRowClips { [Pure] get; }

        IEnumerable<CustomerClipRowBaseViewModel> UntaggedRowClips { [Pure] get; }

        IEnumerable<CustomerClipRowBaseViewModel> ReferencedClips { [Pure] get; }

        CustomerClipRowBaseViewModel[] PelberiaClips { [Pure] get; }

        Dictionary<EventTag, List<CustomerClipRowBaseViewModel>> ClipsPerTag { [Pure] get; }

        IEnumerable<EventTag> GetDeletableTags();
    }
}
