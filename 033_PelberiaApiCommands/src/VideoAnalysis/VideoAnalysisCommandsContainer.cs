/*
 * Bundles the video analysis command objects for jobs, events and annotations into one
 * IVideoAnalysisCommandsContainer with get-only properties set by the constructor.
 */
namespace Pelberia.Api.Commands.VideoAnalysis
{
    /// <summary>
    /// <include file='../Commands.Common/client-docs.xml' path='docs/container[@name="VideoAnalysisCommandsContainer"]/*'/>
    /// </summary>
    public class VideoAnalysisCommandsContainer : IVideoAnalysisCommandsContainer
    {
        /// <inheritdoc/>
        public IVideoAnalysisJobCommands VideoAnalysisJobs { get; }
        public IVideoAnalysisEventsCommands VideoAnalysisEvents { get; }

        /// <inheritdoc/>
        public IVideoAnalysisAnnotationCommands Annotation { get; }

        /// <summary>
        /// The jobs argument fills VideoAnalysisJobs; the arguments are stored unchanged and are
        /// not validated.
        /// </summary>
        public VideoAnalysisCommandsContainer(
            IVideoAnalysisJobCommands jobs,
            IVideoAnalysisEventsCommands videoAnalysisEvents,
            IVideoAnalysisAnnotationCommands annotation)
        {
            VideoAnalysisJobs = jobs;
            VideoAnalysisEvents = videoAnalysisEvents;
            Annotation = annotation;
        }
    }
}
