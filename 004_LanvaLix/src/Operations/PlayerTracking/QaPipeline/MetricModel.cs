/*
 * One named metric value reported for a model, as a decimal.
 */
namespace LanvaLix.Operations.PlayerTracking.QaPipeline;

public class MetricModel
{
    public string Model{ get; set; }
    public string Metric{ get; set; }
    public decimal Value{ get; set; }
}
