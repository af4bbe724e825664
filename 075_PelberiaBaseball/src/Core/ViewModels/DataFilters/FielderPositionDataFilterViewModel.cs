/*
 * Editor page for the fielder position section that splits that filter's facets into three display
 * groups: the first four, the next four, and everything after them. All three groups raise change
 * notifications when the model is replaced and whenever its facet collection reports a change.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;
using ReactiveUI;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed class FielderPositionDataFilterViewModel : DataFilterViewModelBase
{
   public FielderPositionDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
   {
   }

   internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.FielderPosition;

   public IEnumerable<IFilterFacet<IMultiGameAtBatEvent>>? FirstPart => Model?.FielderPositionFilter.AllFacets.Take(4);

   public IEnumerable<IFilterFacet<IMultiGameAtBatEvent>>? SecondPart => Model?.FielderPositionFilter.AllFacets.Skip(4).Take(4);

   /// <summary>
   /// This group has no upper bound, and it is empty when there are eight or fewer facets.
   /// </summary>
   public IEnumerable<IFilterFacet<IMultiGameAtBatEvent>>? ThirdPart => Model?.FielderPositionFilter.AllFacets.Skip(8);
   
   protected override void OnModelChanged()
   {
      base.OnModelChanged();

      RaiseChanged();

      // Every model change subscribes to the new model's facets, and the subscription is handed to
      // DisposeWithModel.
      Model?.FielderPositionFilter.AllFacets
           .Changed.Subscribe(v =>
                              {
                                 RaiseChanged();
                              })
           .DisposeWithModel(this);
   }

   private void RaiseChanged() => this.RaisePropertiesChanged(nameof(FirstPart), nameof(SecondPart), nameof(ThirdPart));
}
