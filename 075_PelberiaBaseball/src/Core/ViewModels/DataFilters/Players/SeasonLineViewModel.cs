/*
 * Season-line row whose selection is bound both ways to a filter facet. Changes on the facet raise
 * IsSelected notifications, and changes to IsSelected are written back to the facet.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using ReactiveUI;
using Pelberia.Baseball.Model;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters.Players;

[SuppressMessage(
  "csharpsquid",
  "S3881:complex signature")]
public class SeasonLineViewModel : PlayerSeasonLineViewModelBase
{
  private readonly ISelectableModel _filterFacet;

  /// <summary>
  ///   Initializes a new instance of the <see cref="SeasonLineViewModel" /> class.
  /// </summary>
  public SeasonLineViewModel(
    ISelectableModel filterFacet,
    EntityId playerId,
    string player,
    string season,
    string team)
    : base(playerId, player, season, team, true)
  {
    _filterFacet = filterFacet;

    _filterFacet
      .WhenAnyValue(f => f.IsSelected)
      .Subscribe(b => this.RaisePropertyChanged(nameof(IsSelected)))
      .DisposeWith(this);

    // The row starts hidden and copies the facet's current selection before the write-back
    // subscription is made.
    IsVisible = false;
    IsSelected = _filterFacet.IsSelected;

    this.WhenAnyValue(vm => vm.IsSelected)
      .Subscribe(a => _filterFacet.IsSelected = a)
      .DisposeWith(this);
  }

  /// <summary>
  /// The cast throws InvalidCastException if the facet is not a T.
  /// </summary>
  public T GetFilterFacet<T>() where T : ISelectableModel => (T) _filterFacet;
}
