/*
 * Wraps a PropertyFilterViewModel as a timeline's content filter. FilterCommand opens the filter
 * popup for a host visual, IsFiltered mirrors the wrapped filter's IsFilterApplied, and the
 * wrapped filter's Applied event calls the callback given to the constructor. BuildFilter must run
 * before the command executes, since DoFilter uses SpecificFilterViewModel.
 */
using Pelberia.Controls.ViewModels;
using Pelberia.Editor.ViewModel.Interfaces;
using System;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Windows.Input;
using ReactiveUI;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Abstract;

public class TimelineContentFilterViewModel : ReactiveObject
{
    private readonly IFilterPopupService _filterPopupService;
    private readonly Action _onFilterApplied;

    public ICommand FilterCommand { get; set; }
    public PropertyFilterViewModel SpecificFilterViewModel { get; set; }

    private bool _isFiltered;

    public bool IsFiltered
    {
        get => _isFiltered;
        set => this.RaiseAndSetIfChanged(ref _isFiltered, value);
    }

    public TimelineContentFilterViewModel(IFilterPopupService filterPopupService, IObservable<bool> canFilter, Action onFilterApplied)
    {
        _filterPopupService = filterPopupService ?? throw new ArgumentNullException(nameof(filterPopupService));
        _onFilterApplied = onFilterApplied;

        // The command takes the host visual as its parameter and is enabled only while canFilter
        // last produced true.
        FilterCommand = ReactiveCommand.Create<object>(x => DoFilter(x), canFilter);
    }

    internal void BuildFilter(PropertyFilterViewModel specificFilterViewModel)
    {
        // The previous filter's handlers are detached before the swap, so the old filter no longer
        // drives IsFiltered or the callback.
        if (SpecificFilterViewModel != null)
        {
            SpecificFilterViewModel.Applied -= OnSpecificFilterViewModelOnApplied;
            SpecificFilterViewModel.PropertyChanged -= OnSpecificFilterViewModelPropertyChanged;
        }

        SpecificFilterViewModel = specificFilterViewModel;
        SpecificFilterViewModel.Applied += OnSpecificFilterViewModelOnApplied;
        SpecificFilterViewModel.PropertyChanged += OnSpecificFilterViewModelPropertyChanged;
        // IsFiltered is synced immediately, because PropertyChanged reports only later changes.
        IsFiltered = SpecificFilterViewModel.IsFilterApplied;
    }

    private void OnSpecificFilterViewModelOnApplied(object s, EventArgs args)
    {
        _onFilterApplied();
    }

    internal void DoFilter(object hostVisual)
    {
        // The popup service receives the filter and host visual before IsOpen is set to true.
        _filterPopupService.Setup(SpecificFilterViewModel, hostVisual);
        SpecificFilterViewModel.IsOpen = true;
    }

    private void OnSpecificFilterViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only changes to IsFilterApplied are mirrored, and other property changes on the filter
        // are ignored.
        if (e.PropertyName == nameof(SpecificFilterViewModel.IsFilterApplied))
        {
            IsFiltered = SpecificFilterViewModel.IsFilterApplied;
        }
    }
}
