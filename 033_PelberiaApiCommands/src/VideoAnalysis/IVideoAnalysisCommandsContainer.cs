/*
 * Groups job, analysed event and annotation commands behind three read-only properties, one for
 * each command interface.
 */
namespace Pelberia.Api.Commands.VideoAnalysis
{
    public interface IVideoAnalysisCommandsContainer
    {
        IVideoAnalysisJobCommands VideoAnalysisJobs { get; }
        IVideoAnalysisEventsCommands VideoAnalysisEvents { get; }
        IVideoAnalysisAnnotationCommands Annotation { get; }
    }
}
