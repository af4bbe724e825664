namespace Pelberia.Editor.ViewModel.Interfaces
{
    /// <summary>
    /// A timeline content bridge suitable for "refreshable" view models -
    /// reinvoke <see cref="ITaggingTimelineContentBridgeBase{TItem}.TimelineStateCreator"/>
    /// functor and use the result to refresh the Timeline control content.
    ///
    /// Such bridge typically references its originating Timeline through
    /// <see cref="ITaggingTimelineContentBridgeBase{TItem}.Timeline"/> -
    /// which is initialized externally (occasionally even later) during MainWindow start up.
    /// </summary>
    internal interface IRefreshableTimelineContentBridge
    {
        /// <summary>
        /// Reruns the state creator and refreshes the timeline; the timeline may be set only after
        /// startup.
        /// </summary>
        void RefreshTimeline();
    }
}
