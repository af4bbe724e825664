using System.Reactive.Linq;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// A filter screen that edits a list of ranges (the model's range group named by RangesParent):
/// add a range, remove one in delete mode, and show whether the ranges are valid.
/// </summary>
public abstract class RangeDataFilterViewModelBase<T> : DataFilterViewModelBase
   where T : struct, IEquatable<T>, IComparable<T>
{
   private bool _isInDeleteMode;
   private bool _isValid = true;

   protected RangeDataFilterViewModelBase(IDataFilterStateProvider stateProvider)
      : base(stateProvider)
   {
      AddRangeCommand    = ReactiveCommandFactory.Create(() => RangesParent?.AddFacet());
      RemoveRangeCommand = ReactiveCommandFactory.Create<RangeFilterFacet<T>>(facet => RangesParent?.RemoveFacet(facet));

      this.WhenAnyValue(vm => vm.Model)
          .Select(_ => RangesParent is { } ranges ? ranges.WhenAnyValue(r => r.IsValidRanges) : Observable.Return(true))
          .Switch()
          .Subscribe(valid => IsValid = valid)
          .DisposeWith(this);
   }

   /// <summary>
   /// The range group of the model this screen edits; null while no model is set.
   /// </summary>
   protected abstract RangeFilterFacetGroup<T>? RangesParent { get; }

   public ICommand AddRangeCommand { get; }

   public ICommand RemoveRangeCommand { get; }

   public bool IsInDeleteMode
   {
      get => _isInDeleteMode;
      set => this.RaiseAndSetIfChanged(ref _isInDeleteMode, value);
   }

   public bool IsValid
   {
      get => _isValid;
      private set => this.RaiseAndSetIfChanged(ref _isValid, value);
   }

   protected override void ResetFilter()
   {
      base.ResetFilter();
      IsInDeleteMode = false;
   }
}
