using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Common;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Model.MultiGame.VisualFilters;

/// <summary>
/// Visual filter keyed on the count (balls-strikes) in effect before an 
/// at-bat pitch: the <c>CountBefore</c> of <see cref="IAtBatEventWrapper.AtBatEvent"/>.
/// Requires <see cref="IAtBatEventWrapper"/> items.
/// </summary>
public sealed class AtBatCountVisualFilter : VisualFilterBase<IAtBatEventWrapper, IReadOnlyAtBatCount>
{
  internal AtBatCountVisualFilter()
  {
    // The key is copied into a new AtBatCount so facets compare by balls and strikes rather than
    // by the event's own count instance.
    Init(pw => new AtBatCount(pw.AtBatEvent.CountBefore.Balls, pw.AtBatEvent.CountBefore.Strikes));
  }

  /// <summary>
  /// Gets or sets selection of the facet for the given count.
  /// </summary>
  /// <param name="balls">Balls count.</param>
  /// <param name="strikes">Strikes count.</param>
  public bool this[int balls, int strikes]
  {
    get => GetFacet(balls, strikes).IsSelected;
    set => GetFacet(balls, strikes).IsSelected = value;
  }

  /// <summary>
  /// Throws ArgumentException when no facet matches, so the indexer accepts only counts yielded by
  /// BuildDistinctValues.
  /// </summary>
  private ISelectableModel GetFacet(int balls, int strikes) => base.GetFacet(atBat => atBat.Balls == balls && atBat.Strikes == strikes, () =>
    new ArgumentException($"Facet for count {balls}-{strikes} not found."));

  /// <summary>
  /// All twelve legal counts are yielded regardless of items, so every count has a facet even when
  /// no pitch was thrown in it; the order here is the facet order.
  /// </summary>
  protected override IEnumerable<IReadOnlyAtBatCount> BuildDistinctValues(IEnumerable<IAtBatEventWrapper> items)
  {
    yield return new AtBatCount(0, 0);
    yield return new AtBatCount(0, 1);
    yield return new AtBatCount(0, 2);
    yield return new AtBatCount(1, 2);
    yield return new AtBatCount(1, 1);
    yield return new AtBatCount(2, 2);
    yield return new AtBatCount(1, 0);
    yield return new AtBatCount(2, 0);
    yield return new AtBatCount(3, 0);
    yield return new AtBatCount(2, 1);
    yield return new AtBatCount(3, 1);
    yield return new AtBatCount(3, 2);
  }

  public override void SaveState(VisualFilterSelectionState state)
  {
    if (state == null) throw new ArgumentNullException(nameof(state));

    // Persists only the balls and strikes of each selected count.
    state.AtBats = Selected.Select(atBat => new AtBatCountState
    {
      Balls = atBat.Balls,
      Strikes = atBat.Strikes
    }).ToArray();
  }

  /// <summary>
  /// Restores the selection from persisted state.
  /// </summary>
  /// <param name="state">Persisted selections.</param>
  public override void Load(VisualFilterSelectionState state)
  {
    if (state == null) throw new ArgumentNullException(nameof(state));
    // A missing list leaves the current selection unchanged.
    if (state.AtBats == null) return;

    // Only sets selections to true; counts already selected stay selected. A count outside the
    // twelve facets throws from the indexer.
    foreach (var count in state.AtBats)
      this[count.Balls, count.Strikes] = true;
  }
}
