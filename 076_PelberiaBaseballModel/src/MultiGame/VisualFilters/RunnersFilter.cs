using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.MultiGame.VisualFilters;

/// <summary>
/// Visual filter keyed on the runners on base in effect before an at-bat
/// pitch: the <c>StartRunnersOnBase.RunnersCount</c> of
/// <see cref="IAtBatEventWrapper.AtBatEvent"/>. Requires
/// <see cref="IAtBatEventWrapper"/> items.
/// </summary>
public sealed class RunnersFilter : VisualFilterBase<IAtBatEventWrapper, int>
{
  internal RunnersFilter()
  {
    // A predicate is used instead of a key selector; IsFiltered returns true to exclude a pitch
    // for the given facet value.
    Init(new FuncValueFilterPredicate<IAtBatEventWrapper, int>(IsFiltered));

    // Facets are built once here from an empty sequence; that is enough because
    // BuildDistinctValues ignores its items.
    base.CreateFacets(Enumerable.Empty<IAtBatEventWrapper>());
  }

  /// <summary>
  /// Counts 0 to 3 runners on base.
  /// </summary>
  protected override IEnumerable<int> BuildDistinctValues(IEnumerable<IAtBatEventWrapper> items) => Enumerable.Range(0, 4);

  /// <summary>
  /// Left empty so later rebuilds keep the facets and selection made in the constructor.
  /// </summary>
  public override void CreateFacets(IEnumerable<IAtBatEventWrapper> items, bool preserveSelection = false)
  {
  }

  public override void SaveState(VisualFilterSelectionState state)
  {
    if (state == null) throw new ArgumentNullException(nameof(state));

    state.Runners = Selected.ToArray();
  }

  /// <summary>
  /// Restores the selection from persisted state.
  /// </summary>
  /// <param name="state">Persisted selections.</param>
  public override void Load(VisualFilterSelectionState state)
  {
    if (state == null) throw new ArgumentNullException(nameof(state));

    SetSelection(state.Runners);
  }

  /// <summary>
  /// True excludes the pitch: it passes only when its starting runner count equals the facet value.
  /// </summary>
  private static bool IsFiltered(IAtBatEventWrapper pw, int runnersOnBasesCount) =>
    pw.AtBatEvent.StartRunnersOnBase.RunnersCount != runnersOnBasesCount;
}
