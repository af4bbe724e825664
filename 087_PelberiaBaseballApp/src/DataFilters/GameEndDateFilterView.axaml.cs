/*
 * A date picker view for a game end date filter that keeps the picker and its view model in step.
 * When the picker gains focus, it copies blackout dates from the view model if the view model says
 * they need updating. The view model's reset event clears them. Picked dates are clamped into the
 * view model's allowed range before UpdateModel receives them.
 */
using Avalonia.Markup.Xaml;
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using DynamicData;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class GameEndDateFilterView : NavigationViewBase<GameEndDateDataFilterViewModel>
{
    private global::Avalonia.Controls.CalendarDatePicker calendarDatePicker;
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        calendarDatePicker = this.FindControl<global::Avalonia.Controls.CalendarDatePicker>("calendarDatePicker");
    }

    public GameEndDateFilterView()
    {
        InitializeComponent();
        // The blackout set is replaced as a whole, not appended to, and only when the view model
        // reports it stale.
        calendarDatePicker.GotFocus += (s, e) => {
            if (ViewModel.ShouldUpdateDisabledDates) {
                calendarDatePicker.BlackoutDates.Clear();
                calendarDatePicker.BlackoutDates.AddRange(ViewModel.GetDisabledDates());
            }
        };
    }
    
    private void ResetBlackoutDates() {
        calendarDatePicker?.BlackoutDates?.Clear();
    }
    
    protected override void OnDataContextChanged(EventArgs e) {
        base.OnDataContextChanged(e);
        if (ViewModel != null) {
            ViewModel.ResetDisabledDates += (sender, args) => {
                ResetBlackoutDates();
            };
        }
    }

    private void OnSelectedDateChanged(object? sender, SelectionChangedEventArgs e)
    {
        // An empty selection, such as a cleared date, restores the view model's initial value
        // instead of passing a date on.
        if (e.AddedItems.Count == 0) {
            ViewModel.RestoreInitialValue();
            return;
        }
        if ((e.AddedItems[0] != null) && e.AddedItems[0].Equals(DateTime.MinValue)) {
            return;
        }

        DateTime newVal = ((DateTime)e.AddedItems[0])!;
        if (newVal == DateTime.MinValue && ViewModel.DefaultDate.HasValue) {
            newVal = ViewModel.DefaultDate.Value;
            calendarDatePicker.SelectedDate = newVal;
        } else if (newVal < ViewModel.MinDate) {
            newVal = ViewModel.MinDate;
            calendarDatePicker.SelectedDate = newVal;
        }
        
        // Each clamp writes the corrected date back to the picker, so a pick past MaxDate both
        // shows and stores MaxDate.
        if (newVal > ViewModel.MaxDate) {
            newVal = ViewModel.MaxDate;
            calendarDatePicker.SelectedDate = newVal;
        }

        ViewModel.UpdateModel(newVal);
    }

    private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        Focus();
    }
}
