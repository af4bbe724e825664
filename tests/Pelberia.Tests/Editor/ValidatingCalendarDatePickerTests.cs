/*
 * Checks ValidatingCalendarDatePicker.IsValid against its bounds, comparing whole days only, and
 * with no date selected.
 */
using Avalonia.Headless.XUnit;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Tests.Editor;

public class ValidatingCalendarDatePickerTests
{
    [AvaloniaFact]
    public void A_date_is_valid_only_within_its_bounds_counted_in_whole_days()
    {
        var picker = new ValidatingCalendarDatePicker
        {
            MinimumDate = new DateTime(2024, 3, 1, 18, 0, 0),
            MaximumDate = new DateTime(2024, 3, 31),
        };

        // Midnight on March 1 is valid even though the minimum is 18:00 that day, because only the
        // day is compared.
        picker.SelectedDate = new DateTime(2024, 3, 1);
        Assert.True(picker.IsValid);

        picker.SelectedDate = new DateTime(2024, 2, 29);
        Assert.False(picker.IsValid);

        picker.SelectedDate = null;
        Assert.False(picker.IsValid);
    }
}
