
/*
 * Names the kinds of file an upload job handles; Unknown is 0.
 */
namespace Pelberia.Baseball.Model.Games.UploadJobs
{
    public enum UploadFileType
    {
        Unknown,
        Video,
        PitchChartHome,
        PitchChartAway,
        PitchChartFull,
        PlayByPlay
    }
}
