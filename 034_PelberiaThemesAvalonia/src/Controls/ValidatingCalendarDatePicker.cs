using System;
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// A <see cref="CalendarDatePicker"/> that reports through <see cref="IsValid"/> whether it holds
/// a date within <see cref="MinimumDate"/> and <see cref="MaximumDate"/> (whole days, both ends
/// included). No date, or typed text that is not a date, is not valid.
/// </summary>
public class ValidatingCalendarDatePicker : CalendarDatePicker
{
    public static readonly StyledProperty<DateTime?> MinimumDateProperty =
        AvaloniaProperty.Register<ValidatingCalendarDatePicker, DateTime?>(nameof(MinimumDate));

    public static readonly StyledProperty<DateTime?> MaximumDateProperty =
        AvaloniaProperty.Register<ValidatingCalendarDatePicker, DateTime?>(nameof(MaximumDate));

    public static readonly StyledProperty<bool> IsValidProperty =
        AvaloniaProperty.Register<ValidatingCalendarDatePicker, bool>(nameof(IsValid), defaultBindingMode: BindingMode.TwoWay);

    /// <inheritdoc />
    protected override Type StyleKeyOverride => typeof(CalendarDatePicker);

    public DateTime? MinimumDate
    {
        get => GetValue(MinimumDateProperty);
        set => SetValue(MinimumDateProperty, value);
    }

    public DateTime? MaximumDate
    {
        get => GetValue(MaximumDateProperty);
        set => SetValue(MaximumDateProperty, value);
    }

    public bool IsValid
    {
        get => GetValue(IsValidProperty);
        set => SetValue(IsValidProperty, value);
    }

    /// <inheritdoc />
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (change.Property == SelectedDateProperty || change.Property == TextProperty
            || change.Property == MinimumDateProperty || change.Property == MaximumDateProperty)
        {
            IsValid = Validate();
        }
    }

    private bool Validate()
    {
        // Text typed but not yet taken as the selected date counts: text that is no date is invalid.
        if (!string.IsNullOrWhiteSpace(Text) && !DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out _))
        {
            return false;
        }

        if (SelectedDate is not DateTime date)
        {
            return false;
        }

        return (MinimumDate is not DateTime min || date.Date >= min.Date)
               && (MaximumDate is not DateTime max || date.Date <= max.Date);
    }
}
