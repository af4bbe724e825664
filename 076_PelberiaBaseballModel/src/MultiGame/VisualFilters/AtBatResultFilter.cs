/*
 * Offers one facet per at-bat result group and decides for each item whether it matches a group.
 * An item matches only when its wrapper is visible, its pitch result counts as a hit under
 * PitchResultMapper, and its at-bat's result maps to that group. The facet set comes from the
 * option enum and does not depend on the items. The selection is saved to and restored from the
 * AtBatResults field of the persisted state.
 */
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.MultiGame.VisualFilters;

/// <summary>
/// Visual filter keyed on the result of the at-bat (<c>AtBat.Result</c>)
/// for visible hit pitches. Requires <see cref="IAtBatEventWrapper"/> items.
/// </summary>
public sealed class AtBatResultFilter : VisualFilterBase<IAtBatEventWrapper, AtBatResultFilterOption>
{
  internal AtBatResultFilter()
  {
    // The predicate receives each item together with one facet option and returns true when the
    // item does not match that option.
    Init(new FuncValueFilterPredicate<IAtBatEventWrapper, AtBatResultFilterOption>(IsFiltered));
  }

  internal static bool IsFiltered(IAtBatEventWrapper pw, AtBatResultFilterOption option) =>
    !(pw.IsVisible && PitchResultMapper.IsHit(pw.AtBatEvent.Result) && IsVisible(option, pw.AtBatEvent.AtBat.Result));

  /// <summary>
  /// Maps the at-bat result to its group and compares that group with option. The two sacrifice
  /// double-play results use option to pick their group, so they match two facets:
  /// SacrificeFlyDoublePlay gives DoublePlay when option is DoublePlay and SacrificeFly otherwise,
  /// so it matches the SacrificeFly facet too but not, for example, Out. Results not listed map to
  /// None, which is never offered as a facet.
  /// </summary>
  private static bool IsVisible(AtBatResultFilterOption option, AtBatResult atBatResult) =>
    option == atBatResult switch
    {
      AtBatResult.FieldError or AtBatResult.ErrorThrow => AtBatResultFilterOption.Error,
      AtBatResult.Single => AtBatResultFilterOption.Single,
      AtBatResult.Double or AtBatResult.GroundRuleDouble => AtBatResultFilterOption.Double,
      AtBatResult.Triple => AtBatResultFilterOption.Triple,
      AtBatResult.HomeRun or AtBatResult.HomeRunInsideThePark => AtBatResultFilterOption.HomeRun,
      AtBatResult.FieldersChoice or AtBatResult.FieldersChoiceSafe => AtBatResultFilterOption.FieldersChoiceSafe,
      AtBatResult.FieldersChoiceOut => AtBatResultFilterOption.FieldersChoiceOut,
      AtBatResult.Strikeout or AtBatResult.Groundout or AtBatResult.Flyout or AtBatResult.Lineout or AtBatResult.Popout or AtBatResult.Forceout
        or AtBatResult.BuntGroundout or AtBatResult.BuntLineout or AtBatResult.BuntPopout or AtBatResult.InfieldFlyRule => AtBatResultFilterOption.Out,
      AtBatResult.DoublePlay or AtBatResult.GroundedIntoDoublePlay or AtBatResult.FlyBallIntoDoublePlay or AtBatResult.LinedIntoDoublePlay or AtBatResult.PoppedIntoDoublePlay
        or AtBatResult.BuntGroundedIntoDoublePlay or AtBatResult.BuntPopupIntoDoublePlay or AtBatResult.BuntLinedIntoDoublePlay or AtBatResult.StrikeoutDoublePlay => AtBatResultFilterOption.DoublePlay,
      AtBatResult.TriplePlay or AtBatResult.GroundedIntoTriplePlay or AtBatResult.LinedIntoTriplePlay => AtBatResultFilterOption.TriplePlay,
      AtBatResult.SacrificeFly => AtBatResultFilterOption.SacrificeFly,
      AtBatResult.SacrificeFlyDoublePlay => option == AtBatResultFilterOption.DoublePlay ? AtBatResultFilterOption.DoublePlay : AtBatResultFilterOption.SacrificeFly,
      AtBatResult.SacrificeBunt => AtBatResultFilterOption.SacrificeBunt,
      AtBatResult.SacrificeBuntDoublePlay => option == AtBatResultFilterOption.DoublePlay ? AtBatResultFilterOption.DoublePlay : AtBatResultFilterOption.SacrificeBunt,
      AtBatResult.RunnerOut or AtBatResult.OtherOut or AtBatResult.BatterOutOfBox => AtBatResultFilterOption.OtherOut,

      _ => AtBatResultFilterOption.None
    };

  protected override IEnumerable<AtBatResultFilterOption> BuildDistinctValues(IEnumerable<IAtBatEventWrapper> items)
  {
    // Yields every option in enum order except None; items is not used.
    return Enum.GetValues(typeof(AtBatResultFilterOption))
      .Cast<AtBatResultFilterOption>()
      .Except(AtBatResultFilterOption.None);
  }

  public override void SaveState(VisualFilterSelectionState state)
  {
    if (state == null) throw new ArgumentNullException(nameof(state));

    // Stores the current selection as a new array.
    state.AtBatResults = Selected.ToArray();
  }

  /// <summary>
  /// Restores the selection from persisted state.
  /// </summary>
  /// <param name="state">Persisted selections.</param>
  public override void Load(VisualFilterSelectionState state)
  {
    if (state == null) throw new ArgumentNullException(nameof(state));

    SetSelection(state.AtBatResults);
  }
}
