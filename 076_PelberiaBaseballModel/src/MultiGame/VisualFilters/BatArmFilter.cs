using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Model.MultiGame.VisualFilters;

/// <summary>
/// Visual filter keyed on the batter's handedness: <c>BatHand</c> of
/// <see cref="IAtBatEventWrapper.AtBatEvent"/>. Requires
/// <see cref="IAtBatEventWrapper"/> items.
/// </summary>
public sealed class BatArmFilter : VisualFilterBase<IAtBatEventWrapper, Hand>
{
  internal BatArmFilter()
  {
    // Clearing these lets every facet show in its built order.
    VisibleFacetsFilter = null;
    VisibleFacetsOrder = null;

    Init(pw => pw.AtBatEvent.BatHand);
  }

  /// <summary>
  /// Only Left and Right get facets; any other hand value matches none.
  /// </summary>
  protected override IEnumerable<Hand> BuildDistinctValues(IEnumerable<IAtBatEventWrapper> items)
  {
    yield return Hand.Left;
    yield return Hand.Right;
  }

  public override void SaveState(VisualFilterSelectionState state)
  {
    if (state == null) throw new ArgumentNullException(nameof(state));

    // Stores the selected hands.
    state.BatArms = Selected.ToArray();
  }

  /// <summary>
  /// Restores the selection from persisted state.
  /// </summary>
  /// <param name="state">Persisted selections.</param>
  public override void Load(VisualFilterSelectionState state)
  {
    if (state == null) throw new ArgumentNullException(nameof(state));

    SetSelection(state.BatArms);
  }
}
