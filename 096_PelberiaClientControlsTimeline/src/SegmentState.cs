/*
 * Lists the three states a timeline segment can be in.
 */
namespace Pelberia.Client.Controls.Timeline
{
    public enum SegmentState
    {
        NotStarted,
        Finished,
        OriginalVideo
    }
}
