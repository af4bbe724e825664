/*
 * Supplies fixed chart styling: two six-brush fill palettes, one matching foreground palette,
 * marker sizes, four sets of six integer bands, and thresholds for two efficiency types. The
 * static tables are built once per process and shared by every instance. The constructor wraps
 * them into sets and makes the first set of each kind the current one. Colours for pitch types and
 * hit trajectories are not stored here; those calls are forwarded to the delegates passed to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Media;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame.VisualSettings;

namespace Pelberia.Baseball.Core.Services;

public class ChartsSettingsService : IChartsSettingsService
{
  private static readonly IBrush[]   _colorSet1           = new[]
  {
    "#FF777777", // 0
    "#FFAAAAAA", // 1
    "#FFD1D1D1", // 2
    "#FFD0E7FF", // 3
    "#FF6CA3E6", // 4
    "#FF2C64AF"  // 5
  }.Select(c => Color.Parse(c)).Select(c => new SolidColorBrush(c)).ToArray();
  /// <summary>
  /// Holds one text brush for each fill in _colorSet1, matched by index, so both arrays are read
  /// with the same index.
  /// </summary>
  private static readonly IBrush[]   _foregroundColorSet1 = new[]
  {
    Brushes.Black,
    Brushes.White,
    Brushes.Black,
    Brushes.Black,
    Brushes.Black,
    Brushes.White
  };
  private static readonly IBrush[]   _colorSet2           = new[]
  {
    Colors.LightGray,
    Colors.AliceBlue,
    Colors.LightBlue,
    Colors.Blue,
    Colors.BlueViolet,
    Colors.DarkBlue
  }.Select(c => new SolidColorBrush(c)).ToArray();
  private static readonly double[] _sizeDimensions        = new double[] {10, 12, 14, 16, 20, 25};
  /// <summary>
  /// Each set is six bands built by CreateRanges from five cut points, and the string is that set's
  /// display label.
  /// </summary>
  private static readonly RangeSet[]                                     _ranges            =
  {
    new RangeSet(
      CreateRanges(1, 2, 5, 10, 15),
      "1, 2, 5, 10, 15"),
    new RangeSet(
      CreateRanges(10, 20, 50, 75, 100),
      "10, 20, 50, 75, 100"),
    new RangeSet(
      CreateRanges(15, 35, 80, 125, 175),
      "15, 35, 80, 125, 175"),
    new RangeSet(
      CreateRanges(25, 50, 100, 150, 225),
      "25,50,100,150,225")
  };
  private static readonly IReadOnlyDictionary<EfficiencyType, EfficiencyRange>    _efficiencyRanges  = new Dictionary<EfficiencyType, EfficiencyRange>
  {
    { EfficiencyType.Exchange, new EfficiencyRange(EfficiencyType.Exchange, new[] {10.0, 20, 30, 40, 50, 60}) },
    { EfficiencyType.Stealer, new EfficiencyRange(EfficiencyType.Stealer, new[] {17.5, 34.5, 50, 67.5, 83.5, 100}) },
  };

  /// <summary>
  /// Splits all integers into six contiguous bands: the first is open down to int.MinValue, the
  /// last is open up to int.MaxValue, and neighbouring bands share a boundary value. For example,
  /// cut points 1, 2, 5, 10, 15 give Min–1, 1–2, 2–5, 5–10, 10–15 and 15–Max. Whether a shared
  /// boundary belongs to the lower or the upper band is decided by Range&lt;int&gt;.
  /// </summary>
  private static Range<int>[] CreateRanges(int v0, int v1, int v2, int v3, int v4) => new[]
  {
    new Range<int>(int.MinValue, v0),
    new Range<int>(v0, v1),
    new Range<int>(v1, v2),
    new Range<int>(v2, v3),
    new Range<int>(v3, v4),
    new Range<int>(v4, int.MaxValue)
  };

  private readonly Func<PitchType, IBrush>         _pitchTypeToBrush;
  private readonly Func<HitTrajectory, IBrush>     _hitResultToBrush;

  public ChartsSettingsService(Func<PitchType, IBrush> pitchTypeToBrush, Func<HitTrajectory, IBrush> hitResultToBrush)
  {
    _pitchTypeToBrush = pitchTypeToBrush ?? throw new ArgumentNullException(nameof(pitchTypeToBrush));
    _hitResultToBrush = hitResultToBrush ?? throw new ArgumentNullException(nameof(hitResultToBrush));

    // Only the first entry of each list becomes current, and the current-set properties have no
    // setters, so "brushset2" is listed in PitchChartBrushSets but is never selected here.
    PitchChartBrushSets           = new[] {new BrushSet("default", _colorSet1), new BrushSet("brushset2", _colorSet2)};
    PitchChartForegroundBrushSets = new[] {new BrushSet("default", _foregroundColorSet1)};
    PitchChartBrushSet            = PitchChartBrushSets[0];
    PitchChartForegroundBrushSet = PitchChartForegroundBrushSets[0];
    PitchChartRangeSets           = _ranges;
    PitchChartRangeSet            = PitchChartRangeSets.First();
    PitchChartSizeDimensions      = _sizeDimensions;
    EfficiencyRanges              = _efficiencyRanges.Values.ToArray();
  }

  public BrushSet[] PitchChartBrushSets { get; }
  private BrushSet[] PitchChartForegroundBrushSets { get; }
  public BrushSet PitchChartBrushSet { get; }
  public BrushSet PitchChartForegroundBrushSet { get; }
  public double[] PitchChartSizeDimensions { get; }
  public RangeSet[] PitchChartRangeSets { get; }
  public RangeSet PitchChartRangeSet { get; }

  public IBrush PitchTypeToBrush(PitchType type) => _pitchTypeToBrush(type);

  public EfficiencyRange[] EfficiencyRanges { get; }
  public EfficiencyRange GetEfficiencyRange(EfficiencyType type)
  {
    // For a type missing from the table, TryGetValue leaves value at its default, so the method
    // returns that default instead of throwing.
    _efficiencyRanges.TryGetValue(type, out var value);
    return value;
  }

  public IBrush HitResultToBrush(HitTrajectory type) => _hitResultToBrush(type);
}
