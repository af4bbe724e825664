/*
 * Reuses the TimePicker style, makes SelectedTime bind two-way by default and shows that
 * property's binding validation errors on the control.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// Extended version of a <see cref="TimePicker"/>.
/// </summary>
public class TimePickerValidatable : TimePicker
{
    static TimePickerValidatable()
    {
        // The final true enables data validation for SelectedTime, which routes its binding errors
        // to UpdateDataValidation.
        SelectedTimeProperty.OverrideMetadata<TimePickerValidatable>(
            new StyledPropertyMetadata<TimeSpan?>(
                Optional<TimeSpan?>.Empty,
                BindingMode.TwoWay,
                null,
                true));
    }

    /// <inheritdoc />
    protected override Type StyleKeyOverride => typeof(TimePicker);

    /// <inheritdoc />
    protected override void UpdateDataValidation(AvaloniaProperty property, BindingValueType state, Exception? error)
    {
        // Errors for other properties are ignored, and the base method is not called.
        if (property == SelectedTimeProperty)
        {
            DataValidationErrors.SetError(this, error);
        }
    }
}
