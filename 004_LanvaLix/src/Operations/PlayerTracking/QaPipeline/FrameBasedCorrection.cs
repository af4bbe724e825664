/*
 * A stored correction over a frame range within a run that pairs the annotated player with the
 * predicted one and may carry an issue type.
 */
namespace LanvaLix.Operations.PlayerTracking.QaPipeline;

public class FrameBasedCorrection : ApiEntity
{
    public string RunId { get; set; }
    public CVIssueType? IssueType { get; set; }
    public int StartFrame { get; set; }
    public int EndFrame { get; set; }
    public string AnnotatedPlayer { get; set; }
    public string PredictedPlayer { get; set; }
    public bool InGame { get; set; }
}
