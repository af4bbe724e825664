/*
 * Integer text box that keeps Text and an int Value in step in both directions. Key releases,
 * optionally throttled, parse the text and push valid numbers into Value, and any change to Value
 * rewrites Text. Minimum and Maximum decide which numbers are valid. ValidationMode decides
 * whether invalid text is simply ignored (Override) or also recorded in IsValid (Prompt). IsValid
 * drives a range tooltip on the template's "border" element, which exists only after the template
 * is applied.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Pelberia.Controls;
using System.Reactive.Linq;

namespace TelvaRia.App.Views.Shared;

public class NumberInput : TextBoxRegex
{
    #region Properties

    /// <summary>
    /// Minimum and Maximum both start at 0, so until they are set, only 0 passes IsValueValid.
    /// </summary>
    public static readonly DirectProperty<NumberInput, int> MinimumProperty = AvaloniaProperty.RegisterDirect<NumberInput, int>(
        nameof(Minimum),
        c => c.Minimum,
        (c, v) => c.Minimum = v);

    public static readonly DirectProperty<NumberInput, int> MaximumProperty = AvaloniaProperty.RegisterDirect<NumberInput, int>(
        nameof(Maximum),
        c => c.Maximum,
        (c, v) => c.Maximum = v);

    /// <summary>
    /// Two-way by default; the change handler keeps Text matched to Value.
    /// </summary>
    public static readonly StyledProperty<int> ValueProperty = AvaloniaProperty.Register<NumberInput, int>(
        nameof(Value),
        0, defaultBindingMode: BindingMode.TwoWay);

    // Avalonia 11 has no notifying callback on Register: the class handler runs after each change.
    static NumberInput() => ValueProperty.Changed.AddClassHandler<NumberInput>((c, _) => OnValueChanged(c, false));

    private int _minimum;
    private int _maximum;

    /// <summary>
    /// Returns early when before is true. The class handler always passes false, so every Value
    /// change reaches the instance OnValueChanged.
    /// </summary>
    private static void OnValueChanged(AvaloniaObject control, bool before)
    {
        if (before)
        {
            return;
        }

        var numberInput = (NumberInput)control;
        numberInput.OnValueChanged(numberInput.Value);
    }

    public int Minimum
    {
        get => _minimum;
        set => SetAndRaise(MinimumProperty, ref _minimum, value);
    }

    public int Maximum
    {
        get => _maximum;
        set => SetAndRaise(MaximumProperty, ref _maximum, value);
    }

    public int Value
    {
        get => GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public static readonly DirectProperty<NumberInput, bool> UseThrottlingProperty = AvaloniaProperty.RegisterDirect<NumberInput, bool>(
        nameof(UseThrottling),
        c => c.UseThrottling,
        (c, v) => c.UseThrottling = v);
    private bool _useThrottling;

    public bool UseThrottling
    {
        get => _useThrottling;
        set
        {
            // Compared before SetAndRaise so the key subscription is rebuilt only on a real
            // change. Setting the same value again keeps the current subscription.
            var hasChanged = value != UseThrottling;
            SetAndRaise(UseThrottlingProperty, ref _useThrottling, value);
            if (hasChanged)
            {
                OnUseThrottlingChanged();
            }
        }
    }

    public static readonly DirectProperty<NumberInput, NumberInputValidationMode> ValidationModeProperty = AvaloniaProperty.RegisterDirect<NumberInput, NumberInputValidationMode>(
        nameof(ValidationMode),
        c => c.ValidationMode,
        (c, v) => c.ValidationMode = v,
        unsetValue: NumberInputValidationMode.Override);

    private NumberInputValidationMode _validationMode;

    public NumberInputValidationMode ValidationMode
    {
        get => _validationMode;
        set => SetAndRaise(ValidationModeProperty, ref _validationMode, value);
    }

    public static readonly DirectProperty<NumberInput, bool> IsValidProperty = AvaloniaProperty.RegisterDirect<NumberInput, bool>(
        nameof(IsValid),
        c => c.IsValid,
        (c, v) => c.IsValid = v);

    private bool _isValid;

    public bool IsValid
    {
        get => _isValid;
        set => SetAndRaise(IsValidProperty, ref _isValid, value);
    }

    #endregion Properties

    #region Lifecycle

    public NumberInput()
    {
        // GetObservable reports the current value straight away. At construction _rootBorder is
        // still null, so OnIsValidChanged returns without a tooltip until OnApplyTemplate calls it
        // again.
        this.GetObservable(IsValidProperty).Subscribe(_ => OnIsValidChanged());

        IsValid = true;

        // The first subscription is made without throttling, because the backing field starts as
        // false. Changing UseThrottling later rebuilds it.
        SubscribeToTextChanges();

        // force conversion if the user hasn't done anything
        OnValueChanged(Value);
    }

    #endregion Lifecycle

    #region Logic

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        // The template part must be named "border", otherwise no validation tooltip is ever shown.
        _rootBorder = e.NameScope.Find<Border>("border");

        OnIsValidChanged();
    }

    protected override void OnLostFocus(RoutedEventArgs e)
    {
        base.OnLostFocus(e);

        // Parses the text again when focus leaves, so the final text reaches Value whatever the
        // key subscription has done.
        var result = GetIntValueIfValid(Text);

        // In Override mode IsValid is left untouched here, so invalid text simply never reaches
        // Value.
        if (ValidationMode == NumberInputValidationMode.Prompt)
        {
            IsValid = result.IsValid;
        }

        if (result.IntValue.HasValue && result.IsValid)
        {
            Value = result.IntValue.Value;
        }
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        // this control may be part of a data grid; on those cases the data context isn't established immediately
        // hence the Text property may not be refreshed. So we need to override the data context changed event and refresh
        // the text once the context is ready.
        if (DataContext != null)
        {
            Text = Value.ToString();
        }
    }

    private void OnValueChanged(int value)
    {
        // Writes the number back in int.ToString form. This runs on every Value change, including
        // changes that arrive through a binding.
        Text = value.ToString();

        if (ValidationMode == NumberInputValidationMode.Prompt)
        {
            IsValid = IsValueValid(value);
        }
    }

    private void OnUseThrottlingChanged()
    {
        SubscribeToTextChanges();
    }

    private void SetValueIfValid(string valueText)
    {
        var result = GetIntValueIfValid(valueText);
        // Example with Minimum 1 and Maximum 10: the text "7" sets Value to 7 in either mode. The
        // text "15" parses but is out of range and gives (false, null), so Override leaves
        // everything unchanged, while Prompt sets IsValid to false and leaves Value as it was.
        if (ValidationMode == NumberInputValidationMode.Override)
        {
            // we ignore the int result when is invalid
            if (result.IsValid)
            {
                Value = result.IntValue!.Value;
            }
        }
        else
        {
            // we set the int result even when is invalid
            IsValid = result.IsValid;
            if (result.IntValue.HasValue)
            {
                Value = result.IntValue.Value;
            }
        }
    }

    private bool IsValueValid(int value)
    {
        // Both bounds are inclusive. If Minimum is greater than Maximum, no value passes.
        return value >= Minimum && value <= Maximum;
    }

    private (bool IsValid, int? IntValue) GetIntValueIfValid(string valueText)
    {
        if (int.TryParse(valueText, out var parsedValue))
        {
            var isValid = IsValueValid(parsedValue);
            // IntValue is filled only when the number is in range, so callers never get an
            // out-of-range number from here.
            return (isValid, isValid ? parsedValue : null);
        }

        // Text that is not an int, such as "", "abc" or a number beyond the int range, is reported
        // invalid with no value.
        return (false, null);
    }

    #endregion Logic

    #region KeysSubscription

    private IDisposable _keysSubscription;

    private void SubscribeToTextChanges()
    {
        // Disposes the previous KeyUp subscription first, so a rebuild never leaves two handlers
        // updating Value.
        _keysSubscription?.Dispose();

        var keys = Observable.FromEventPattern<KeyEventArgs>(
            h => KeyUp += h,
            h => KeyUp -= h);

        if (UseThrottling)
        {
            // ThrottleOnUIMiddle is applied only when UseThrottling is true. Otherwise every key
            // release parses the text.
            keys = keys.ThrottleOnUIMiddle();
        }

        _keysSubscription = keys
            .Select(e => (TextBox)e.Sender!)
            .Subscribe(textBox => SetValueIfValid(textBox.Text!));
    }

    #endregion KeysSubscription

    #region ValidationError Handling

    private Border _rootBorder;

    private void OnIsValidChanged()
    {
        if (_rootBorder == null)
        {
            return;
        }

        // A null tip clears any tooltip left over from an earlier invalid state.
        string tooltip = !IsValid ? $"Value must be in between {Minimum} and {Maximum}" : null;

        ToolTip.SetTip(_rootBorder, tooltip);
    }

    #endregion ValidationError Handling
}
