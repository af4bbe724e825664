/*
 * Presents a hit-speed filter by reusing the shared velocity-range filter base, pointing it at the
 * model's hit-speed facet group and tagging itself with the hit-speed menu entry.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed class HitSpeedDataFilterViewModel : VelocityRangeDataFilterViewModelBase
{
  public HitSpeedDataFilterViewModel(IDataFilterStateProvider stateProvider, ILocalizationStateProvider localizationStateProvider, ILocalizationService localizationService)
    : base(stateProvider, localizationStateProvider, localizationService)
  { }

  /// <summary>
  /// Yields null while no model is set, because the null-conditional access stops at a missing
  /// Model.
  /// </summary>
  protected override RangeFilterFacetGroup<double>? RangesParent => this.Model?.HitSpeedFilter;

  internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.HitSpeed;
}
