using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Model.MultiGame.VisualFilters;

/// <summary>
/// Visual filter keyed on the outs count in effect before an at-bat pitch:
/// the <c>OutsCountBefore</c> of <see cref="IAtBatEventWrapper.AtBatEvent"/>.
/// Requires <see cref="IAtBatEventWrapper"/> items.
/// </summary>
public sealed class OutsFilter : VisualFilterBase<IAtBatEventWrapper, int>
{
  internal OutsFilter()
  {
    // Clearing these lets every facet show in its built order.
    VisibleFacetsFilter = null;
    VisibleFacetsOrder = null;

    Init(pw => pw.AtBatEvent.OutsCountBefore);
  }

  /// <summary>
  /// Always 0, 1 and 2 outs, independent of items; an OutsCountBefore of 3 or more matches no
  /// facet.
  /// </summary>
  protected override IEnumerable<int> BuildDistinctValues(IEnumerable<IAtBatEventWrapper> items) => Enumerable.Range(0, 3);

  public override void SaveState(VisualFilterSelectionState state)
  {
    if (state == null) throw new ArgumentNullException(nameof(state));

    // Stores the selected outs values as plain integers.
    state.Outs = Selected.ToArray();
  }

  /// <summary>
  /// Restores the selection from persisted state.
  /// </summary>
  /// <param name="state">Persisted selections.</param>
  public override void Load(VisualFilterSelectionState state)
  {
    if (state == null) throw new ArgumentNullException(nameof(state));

    SetSelection(state.Outs);
  }
}
