/*
 * Carries one static flag, ComputeCountOnce, shared process-wide by all callers.
 */
namespace Pelberia.HeatMap.PivotEx
{
    public class HeatMapZonePivotViwerPropertyBase
    {
        public static bool ComputeCountOnce;

        public HeatMapZonePivotViwerPropertyBase()
        { }

    }
}
