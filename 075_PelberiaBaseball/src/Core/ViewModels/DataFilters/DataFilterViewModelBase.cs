/*
 * Drives one data filter editor page bound to a DataFilter model, with each subclass choosing its
 * section through MenuItem and Filter looking that section up with GetFilterByMenu. The
 * constructor builds three commands. Apply sends the menu item to the state provider. Reset clears
 * the section. Cancel rolls back the model edit, unless a duplicate reset is pending, and notifies
 * the provider. OnNavigated starts an edit session and records whether the section was empty.
 * After each command, a private subject pushes a value so that Apply's enabled state is checked
 * again.
 */
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Resources;
using Pelberia.Common;
using static Pelberia.Common.Extensions;
using Pelberia.Filtering;
using ReactiveUI;
using DataFilter = Pelberia.Baseball.Model.DataFilters.DataFilter;
using IDataFilter = Pelberia.Baseball.Model.DataFilters.IDataFilter;
using Pelberia.Common.ViewModels;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public abstract class DataFilterViewModelBase : RoutableViewModelBase<DataFilter>
{
   /// <summary>
   /// Gives the can-apply observable a fresh evaluation after commands whose effects may not raise
   /// any of the watched property changes.
   /// </summary>
   private readonly Subject<Unit>   _applyCanExecuteTrigger = new();

   protected readonly IDataFilterStateProvider _stateProvider;

   protected DataFilterViewModelBase(IDataFilterStateProvider stateProvider)
   {
      _stateProvider = stateProvider ?? throw new ArgumentNullException(nameof(stateProvider));

      // These virtual factory methods run during base construction, so overrides must not depend
      // on fields that a subclass constructor assigns.
      ApplyCommand  = ReactiveCommandFactory.Create(CreateCanApplyFilterObservable(), ApplyFilter);
      ResetCommand  = ReactiveCommandFactory.Create(CreateCanResetFilterObservable(), ResetFilter);
      CancelCommand = ReactiveCommandFactory.Create(CancelFilter);
   }

   internal abstract DataFilterMenuItem MenuItem { get; }

   public ICommand ApplyCommand { get; }
   public ICommand ResetCommand { get; }
   public ICommand CancelCommand { get; }

   /// <summary>
   /// This is null when there is no model or when the menu item has no mapped section, for example
   /// None.
   /// </summary>
   public virtual IDataFilter? Filter => Model?.GetFilterByMenu(MenuItem);

   /// <summary>
   /// For Division this gives "Division Filter"; for None it gives null.
   /// </summary>
   protected string? DataFilterName => MenuItem is DataFilterMenuItem.None ? null : $"{MenuItem} Filter";

   internal bool WasEmptyAtEditStart { get; private set; }

   internal virtual bool IsFullScreen => false;

   /// <summary>
   /// Requires both Model and Filter to be non-null.
   /// </summary>
   public void UpdateFilterState() => Model!.UpdateState(Filter!);

   /// <summary>
   /// The merged values are discarded, because each emission only triggers a recheck. IsEmpty acts
   /// purely as a trigger; Apply is enabled only when the section is valid and the model has
   /// changed.
   /// </summary>
   protected virtual IObservable<bool> CreateCanApplyFilterObservable() =>
      Observable.Merge(
                   this.WhenAnyValue(vm => vm.Filter.IsValid),
                   this.WhenAnyValue(vm => vm.Model.IsChanged),
                   this.WhenAnyValue(vm => vm.Filter.IsEmpty),
                   _applyCanExecuteTrigger.Select(_ => true))
          .Select(_ => Filter is not null && Model is not null && Filter.IsValid && Model.IsChanged);

   protected virtual IObservable<bool> CreateCanResetFilterObservable() =>
      this.WhenAnyValue(vm => vm.Filter.IsEmpty)
          .Select(value => !value);

   /// <summary>
   /// Filter is derived from Model, so bindings and WhenAnyValue chains must re-read it after the
   /// model is swapped.
   /// </summary>
   protected override void OnModelChanged()
   {
      base.OnModelChanged();

      this.RaisePropertyChanged(nameof(Filter));
   }

   protected virtual void ApplyFilter()
   {
      _stateProvider.ApplyFilter.Send(MenuItem);
      _applyCanExecuteTrigger.OnNext(Unit.Default);
      this.LogInformation(LogAreaBaseballClient.DataFilter, "Data Filter {@ActionFilter} action performed from {@DataFilterName}, {@DataFilterShowMode}, {@SourceFilterDataAppleid}", "Apply", DataFilterName, Model?.Mode, Model?.DataSourceType);
   }

   protected virtual void ResetFilter()
   {
      Filter!.Reset();
      _applyCanExecuteTrigger.OnNext(Unit.Default);
      this.LogInformation(LogAreaBaseballClient.DataFilter, "Data Filter {@ResetType} action performed from {@DataFilterName}", "ResetLocal", DataFilterName);
   }

   protected virtual void CancelFilter()
   {
      // While a duplicate-filter reset is pending, the model edit is left open instead of being
      // cancelled.
      if (Model!.PendingResetDuplicateFilter is null)
         Model.CancelEdit();

      _stateProvider.CancelFilter.Send(false);
      _applyCanExecuteTrigger.OnNext(Unit.Default);
      this.LogInformation(LogAreaBaseballClient.DataFilter, "Data Filter {@ActionFilter} action performed from {@DataFilterName}", "Cancel", DataFilterName);
   }

   internal virtual void OnNavigated(DataFilterMenuItem menuItem)
   {
      if (Filter is null)
         return;

      // Server filters and filters that ask for lazy updates skip the eager state refresh.
      if (!Filter.IsServerFilter && !Filter.ShouldLazyUpdateState())
         UpdateFilterState();

      _stateProvider.BeginEdit.Send(MenuItem, Filter);
      Filter.BeginEdit();
      // Captured after BeginEdit, so it reflects the section as editing begins.
      WasEmptyAtEditStart = Filter.IsEmpty;
      this.LogInformation(LogAreaBaseballClient.DataFilter, "Data Filter {@ActionFilter} action performed from {@DataFilterName}", "Open", DataFilterName);
   }

   internal virtual void OnNavigatingTo(DataFilterMenuItem menuItem) { }
}
