/*
 * Offers one facet per batted-ball trajectory group and decides for each item whether it matches.
 * In a practice session every pitch is judged by its own SessionHitTrajectory. In other games only
 * the last pitch of an at-bat is judged, using the at-bat's HitTrajectory. The facet set comes
 * from the option enum, and the selection persists through the HitTrajectories field of the saved
 * state.
 */
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.MultiGame.VisualFilters;

/// <summary>
/// Visual filter keyed on hit trajectory: <c>SessionHitTrajectory</c> of
/// <see cref="IAtBatEventWrapper.AtBatEvent"/> on a practice session,
/// otherwise <c>HitTrajectory</c> of its at-bat.
/// Requires <see cref="IAtBatEventWrapper"/> items.
/// </summary>
public sealed class HitTrajectoryFilter : VisualFilterBase<IAtBatEventWrapper, BipTypeFilterOption>
{
  internal HitTrajectoryFilter()
  {
    Init(new FuncValueFilterPredicate<IAtBatEventWrapper, BipTypeFilterOption>(IsFiltered));
  }

  internal static bool IsFiltered(IAtBatEventWrapper pw, BipTypeFilterOption option)
  {
    var isPracticeSession = pw.AtBatEvent.AtBat.InningHalf.Inning.Game.SessionType == Practice.PracticeSessionType.PracticeSession;
    // Example: in a regular game, a pitch that is not the last of its at-bat never matches, so
    // every facet filters it out.
    var isMatch = (pw.AtBatEvent.IsLastPitchInAtBat || isPracticeSession) &&
      IsVisible(option, isPracticeSession ? pw.AtBatEvent.SessionHitTrajectory : pw.AtBatEvent.AtBat.HitTrajectory);

    // The Other group, which covers None and Unknown trajectories, keeps only visible pitches
    // whose result counts as a hit. The remaining groups keep visible matching pitches whether or
    // not they were hits.
    if (isMatch && option == BipTypeFilterOption.Other)
      return (!pw.IsVisible || !PitchResultMapper.IsHit(pw.AtBatEvent.Result));

    return !pw.IsVisible || !isMatch;
  }

  private static bool IsVisible(BipTypeFilterOption option, HitTrajectory trajectory) =>
    option == trajectory switch
    {
      HitTrajectory.GroundBall => BipTypeFilterOption.GroundBall,
      HitTrajectory.LineDrive => BipTypeFilterOption.LineDrive,
      HitTrajectory.FlyBall => BipTypeFilterOption.FlyBall,
      HitTrajectory.Flare => BipTypeFilterOption.Flare,
      HitTrajectory.Popup => BipTypeFilterOption.Popup,
      HitTrajectory.Bunt or HitTrajectory.BuntFlyBall or HitTrajectory.BuntGroundBall or HitTrajectory.BuntLineDrive or HitTrajectory.BuntPopup or HitTrajectory.BuntFlare => BipTypeFilterOption.Bunt,
      HitTrajectory.None or HitTrajectory.Unknown => BipTypeFilterOption.Other,
      _ => BipTypeFilterOption.None
    };

  /// <summary>
  /// AllFlyBalls and None get no facet; items is not used.
  /// </summary>
  protected override IEnumerable<BipTypeFilterOption> BuildDistinctValues(IEnumerable<IAtBatEventWrapper> items) =>
    Enum.GetValues(typeof(BipTypeFilterOption))
      .Cast<BipTypeFilterOption>()
      .Except(BipTypeFilterOption.None, BipTypeFilterOption.AllFlyBalls);

  public override void SaveState(VisualFilterSelectionState state)
  {
    if (state == null) throw new ArgumentNullException(nameof(state));

    state.HitTrajectories = Selected.ToArray();
  }

  /// <summary>
  /// Restores the selection from persisted state.
  /// </summary>
  /// <param name="state">Persisted selections.</param>
  public override void Load(VisualFilterSelectionState state)
  {
    if (state == null) throw new ArgumentNullException(nameof(state));

    SetSelection(state.HitTrajectories);
  }
}
