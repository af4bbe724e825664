/*
 * Orders data quality levels from Super at 0 down to VeryLow at 7, each one higher than the last.
 */
namespace Pelberia.Client.Media.Primitives
{
    public enum DataQualities : int
    {
        Super=0,
        VeryHigh,
        High,
        HighMedium,
        Medium,
        LowMedium,
        Low,
        VeryLow
    }
}
