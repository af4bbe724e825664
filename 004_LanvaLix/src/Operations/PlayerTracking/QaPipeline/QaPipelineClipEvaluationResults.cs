/*
 * A stored set of clip evaluation results grouped under one run id.
 */
using System.Collections.Generic;
using LanvaLix.Operations.PlayerTracking;

namespace LanvaLix.Operations.PlayerTracking.QaPipeline;

public class QaPipelineClipEvaluationResults : ApiEntity
{
    public string RunId { get; set; }
    public List<ClipEvaluationResult> Results { get; set; }
}
