/*
 * Edits a game start date through a calendar date picker, clamping each pick to the view model's
 * MinDate and MaxDate before passing it on. Blackout dates are reloaded from the view model when
 * the picker gets focus and its flag asks for it, and are cleared when the view model raises its
 * reset event. Pressing the pointer on the view focuses it.
 */
using Avalonia.Markup.Xaml;
using System;
using Avalonia.Controls;
using Avalonia.Input;
using DynamicData;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class GameStartDateFilterView : NavigationViewBase<GameStartDateDataFilterViewModel>
{
    private global::Avalonia.Controls.CalendarDatePicker calendarDatePicker;
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        calendarDatePicker = this.FindControl<global::Avalonia.Controls.CalendarDatePicker>("calendarDatePicker");
    }

    public GameStartDateFilterView()
    {
        InitializeComponent();
        // Blackout dates are rebuilt only on focus, and only when the view model reports that they
        // need updating.
        calendarDatePicker.GotFocus += (s, e) =>
        {
            if (ViewModel.ShouldUpdateDisabledDates)
            {
                calendarDatePicker.BlackoutDates.Clear();
                calendarDatePicker.BlackoutDates.AddRange(ViewModel.GetDisabledDates());
            }
        };
    }

    private void ResetBlackoutDates()
    {
        calendarDatePicker?.BlackoutDates?.Clear();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (ViewModel is not null)
        {
            // A new handler is attached on every data context change that leaves a non-null view
            // model.
            ViewModel.ResetDisabledDates += (sender, args) =>
            {
                ResetBlackoutDates();
            };
        }
    }

    private void OnSelectedDateChanged(object sender, SelectionChangedEventArgs e)
    {
        // An empty selection means the date was cleared, so the view model restores its initial
        // value.
        if (e.AddedItems.Count == 0)
        {
            ViewModel.RestoreInitialValue();
            return;
        }

        // A DateTime.MinValue selection returns early and leaves the model unchanged.
        if (e.AddedItems[0] != null && e.AddedItems[0].Equals(DateTime.MinValue))
        {
            return;
        }

        DateTime date = (DateTime)e.AddedItems[0];
        // A date outside the range is clamped and written back to the picker, so a date before
        // MinDate becomes MinDate.
        if (date < ViewModel.MinDate)
        {
            date = ViewModel.MinDate;
            calendarDatePicker.SelectedDate = date;
        }

        if (date > ViewModel.MaxDate)
        {
            date = ViewModel.MaxDate;
            calendarDatePicker.SelectedDate = date;
        }

        ViewModel.UpdateModel(date);
    }

    private void InputElement_OnPointerPressed(object sender, PointerPressedEventArgs e)
    {
        Focus();
    }
}
