using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Persistance;

namespace Pelberia.Baseball.Model.MultiGame.VisualFilters;

/// <summary>
/// Visual filter keyed on the pitcher's and hitter's handedness combination.
/// Maps <c>PitchHand</c> and <c>BatHand</c> of
/// <see cref="IAtBatEventWrapper.AtBatEvent"/> to one of the four combinations
/// (LHP vs LHH, LHP vs RHH, RHP vs LHH, RHP vs RHH).
/// Requires <see cref="IAtBatEventWrapper"/> items.
/// </summary>
public sealed class PitcherHitterArmFilter : VisualFilterBase<IAtBatEventWrapper, HandsMixedOption>
{
  internal PitcherHitterArmFilter()
  {
    VisibleFacetsFilter = null;
    VisibleFacetsOrder = null;

    // The key combines both hands, so one facet stands for one pitcher-hitter pairing.
    Init(pw => ArmMapper(pw.AtBatEvent.PitchHand, pw.AtBatEvent.BatHand));
  }

  /// <summary>
  /// Any hand other than Left or Right on either side yields None, which has no facet.
  /// </summary>
  private HandsMixedOption ArmMapper(Hand pitcherHand, Hand hitterHand)
  {
    if (pitcherHand == Hand.Left && hitterHand == Hand.Left)
      return HandsMixedOption.LHPvsLHH;
    else if (pitcherHand == Hand.Left && hitterHand == Hand.Right)
      return HandsMixedOption.LHPvsRHH;
    else if (pitcherHand == Hand.Right && hitterHand == Hand.Left)
      return HandsMixedOption.RHPvsLHH;
    else if (pitcherHand == Hand.Right && hitterHand == Hand.Right)
      return HandsMixedOption.RHPvsRHH;
    else return HandsMixedOption.None;
  }

  /// <summary>
  /// Always the four pairings in this order, independent of items.
  /// </summary>
  protected override IEnumerable<HandsMixedOption> BuildDistinctValues(IEnumerable<IAtBatEventWrapper> items)
  {
    yield return HandsMixedOption.LHPvsLHH;
    yield return HandsMixedOption.LHPvsRHH;
    yield return HandsMixedOption.RHPvsLHH;
    yield return HandsMixedOption.RHPvsRHH;
  }

  public override void SaveState(VisualFilterSelectionState state)
  {
    if (state == null) throw new ArgumentNullException(nameof(state));

    // Stores the selected pairings by enum value.
    state.PitcherHitterArms = Selected.ToArray();
  }

  /// <summary>
  /// Restores the selection from persisted state.
  /// </summary>
  /// <param name="state">Persisted selections.</param>
  public override void Load(VisualFilterSelectionState state)
  {
    if (state == null) throw new ArgumentNullException(nameof(state));

    SetSelection(state.PitcherHitterArms);
  }
}
