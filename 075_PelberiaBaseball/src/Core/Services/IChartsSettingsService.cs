/*
 * Supplies pitch-chart visual settings: the available brush and range sets alongside the current
 * ones, size dimensions, brushes for pitch types and hit trajectories, and efficiency ranges
 * looked up by type.
 */
using Avalonia.Media;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame.VisualSettings;

namespace Pelberia.Baseball.Core.Services;

public interface IChartsSettingsService {
   BrushSet[] PitchChartBrushSets { get; }
   RangeSet[] PitchChartRangeSets { get; }
   BrushSet PitchChartBrushSet { get; }
   BrushSet PitchChartForegroundBrushSet { get; }
   RangeSet PitchChartRangeSet { get; }
   double[] PitchChartSizeDimensions { get; }

   IBrush PitchTypeToBrush(PitchType type);
   IBrush HitResultToBrush(HitTrajectory type);

   EfficiencyRange[] EfficiencyRanges { get; }
   EfficiencyRange GetEfficiencyRange(EfficiencyType type);
}
