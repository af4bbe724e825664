using System.Reactive.Linq;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// A filter screen over a group of range groups (one per pitch type): the ranges of the selected
/// group are added and removed here, and the screen is valid while every group's ranges are.
/// </summary>
public abstract class RangeGroupDataFilterViewModelBase<T> : DataFilterViewModelBase
   where T : struct, IEquatable<T>, IComparable<T>
{
   private RangeFilterFacetGroup<T>? _selectedGroup;
   private bool _isInDeleteMode;
   private bool _isValidRangesGroup = true;

   protected RangeGroupDataFilterViewModelBase(IDataFilterStateProvider stateProvider)
      : base(stateProvider)
   {
      AddRangeCommand    = ReactiveCommandFactory.Create(() => SelectedGroup?.AddFacet());
      RemoveRangeCommand = ReactiveCommandFactory.Create<RangeFilterFacet<T>>(facet => SelectedGroup?.RemoveFacet(facet));

      this.WhenAnyValue(vm => vm.SelectedGroup)
          .Select(group => group is null ? Observable.Return(true) : group.WhenAnyValue(g => g.IsValidRanges))
          .Switch()
          .Subscribe(_ => UpdateIsValidRangesGroup())
          .DisposeWith(this);
   }

   /// <summary>
   /// The model's composite filter this screen edits.
   /// </summary>
   public new abstract ICompositeFilterFacetGroup<IMultiGameAtBatEvent> Filter { get; }

   public RangeFilterFacetGroup<T>? SelectedGroup
   {
      get => _selectedGroup;
      set
      {
         this.RaiseAndSetIfChanged(ref _selectedGroup, value);
         IsInDeleteMode = false;
      }
   }

   public ICommand AddRangeCommand { get; }

   public ICommand RemoveRangeCommand { get; }

   public bool IsInDeleteMode
   {
      get => _isInDeleteMode;
      set => this.RaiseAndSetIfChanged(ref _isInDeleteMode, value);
   }

   public bool IsValidRangesGroup
   {
      get => _isValidRangesGroup;
      private set => this.RaiseAndSetIfChanged(ref _isValidRangesGroup, value);
   }

   private void UpdateIsValidRangesGroup() =>
      IsValidRangesGroup = Model is null || Filter.FacetGroups.OfType<RangeFilterFacetGroup<T>>().All(g => g.IsValidRanges);

   protected override void ResetFilter()
   {
      base.ResetFilter();
      IsInDeleteMode = false;
      UpdateIsValidRangesGroup();
   }
}
