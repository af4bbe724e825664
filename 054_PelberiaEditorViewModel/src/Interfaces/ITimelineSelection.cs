using Pelberia.Editor.ViewModel.Panels;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    /// <summary>
    /// Read-only object representing the results of a timeline selection.
    /// </summary>
    public interface ITimelineSelection
    {
        /// <summary>
        /// States whether the result does not contain any clips.
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// Returns the selected clips.
        /// </summary>
        IEnumerable<CustomerClipRowBaseViewModel> Clips { get; }

        /// <summary>
        /// Returns the tags on the selected clips.
        /// </summary>
        IEnumerable<EventTag> Tags { get; }

        /// <summary>
        /// Returns the rows on the selected clips.
        /// </summary>
        IEnumerable<EventTag> Rows { get; }

        /// <summary>
        /// Dictionary mapping selected tags to the selected clips on said tag.
        /// (This is essentially the entire state of the result.)
        /// </summary>
        IDictionary<EventTag, CustomerClipRowBaseViewModel[]> GetClipsPerTag();
    }
}
