/*
 * Metrics from one evaluation iteration for a tracking file type, marked when the result comes
 * from QA.
 */
using System.Collections.Generic;

namespace LanvaLix.Operations.PlayerTracking.QaPipeline;

public class ClipEvaluationResult
{

    public List<MetricModel> Metrics { get; set; }
    public int Iteration { get; set; }
    public TrackingDataFileType FileType { get; set; }
    public bool IsQaResult { get; set; }
}
