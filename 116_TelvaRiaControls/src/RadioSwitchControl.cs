/*
 * Shows a nullable boolean as two radio buttons from the control template, one for false and one
 * for true, and keeps them in step in both directions. Setting IsChecked pushes the value onto the
 * buttons while _ignoreChange is raised, so the button-change stream does not echo it back. User
 * changes to the buttons flow back into IsChecked through a combined observable. With IsNullable
 * on, clicking the button that is already selected clears the value to null. Until OnApplyTemplate
 * finds the buttons, IsChecked changes are only stored.
 */
using System;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Threading;
using TelvaRia.Model.Extensions;

namespace TelvaRia.Controls;

public sealed class RadioSwitchControl : TemplatedControl
{
    public static readonly StyledProperty<string> FirstLabelProperty = AvaloniaProperty.Register<RadioSwitchControl, string>(nameof(FirstLabel));

    public static readonly StyledProperty<string> SecondLabelProperty = AvaloniaProperty.Register<RadioSwitchControl, string>(nameof(SecondLabel));

    /// <summary>
    /// Binds two-way by default, so selections made through the buttons reach a bound source.
    /// </summary>
    public static readonly DirectProperty<RadioSwitchControl, bool?> IsCheckedProperty =
            AvaloniaProperty.RegisterDirect<RadioSwitchControl, bool?>(nameof(IsChecked), o => o.IsChecked, (o, v) => o.IsChecked = v, defaultBindingMode: BindingMode.TwoWay);

    /// <summary>
    /// Binds one-time by default, so the source value is read once rather than tracked.
    /// </summary>
    public static readonly DirectProperty<RadioSwitchControl, bool> IsNullableProperty = AvaloniaProperty.RegisterDirect<RadioSwitchControl, bool>(nameof(IsNullable),
            c => c.IsNullable,
            (c, v) => c.IsNullable = v,
            defaultBindingMode: BindingMode.OneTime);

    public static readonly StyledProperty<double> SpacingProperty = AvaloniaProperty.Register<RadioSwitchControl, double>(nameof(Spacing));

    public static readonly DirectProperty<RadioSwitchControl, string?> GroupNameProperty = AvaloniaProperty.RegisterDirect<RadioSwitchControl, string?>(nameof(GroupName),
            c => c.GroupName,
            (c, v) => c.GroupName = v);

    /// <summary>
    /// Names of the template radio buttons that OnApplyTemplate looks up.
    /// </summary>
    private const string PART_FalseButton = "FalseButton";
    private const string PART_TrueButton = "TrueButton";

    private bool? _isChecked;
    private bool _isNullable;
    /// <summary>
    /// Raised while OnIsCheckedPropertyChanged writes to the buttons; the button-change filter
    /// drops emissions seen while it is set, so a programmatic update does not loop back into
    /// IsChecked.
    /// </summary>
    private bool _ignoreChange;
    private RadioButton? _falseButton;
    private RadioButton? _trueButton;
    private string? _groupNameProperty;
    /// <summary>
    /// Holds the current template's button subscriptions so they can be disposed when a template is
    /// applied again.
    /// </summary>
    private CompositeDisposable? _controlsSubscriptions;

    public string FirstLabel
    {
        get => GetValue<string>(FirstLabelProperty);
        set => SetValue(FirstLabelProperty, value);
    }

    public string SecondLabel
    {
        get => GetValue<string>(SecondLabelProperty);
        set => SetValue(SecondLabelProperty, value);
    }

    public bool? IsChecked
    {
        get => _isChecked;
        set
        {
            // The value is raised first and then mirrored onto the buttons; the mirroring runs
            // even when the value is unchanged.
            SetAndRaise(IsCheckedProperty, ref _isChecked, value);
            OnIsCheckedPropertyChanged();
        }
    }

    public bool IsNullable
    {
        get => _isNullable;
        set => SetAndRaise(IsNullableProperty, ref _isNullable, value);
    }

    public double Spacing
    {
        get => GetValue<double>(SpacingProperty);
        set => SetValue(SpacingProperty, value);
    }

    public string? GroupName
    {
        get => _groupNameProperty;
        set => SetAndRaise(GroupNameProperty, ref _groupNameProperty, value);
    }

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        _falseButton = e.NameScope.Find<RadioButton>(PART_FalseButton);
        _trueButton = e.NameScope.Find<RadioButton>(PART_TrueButton);

        // Brings the newly found buttons in line with any IsChecked value set before the template
        // existed.
        OnIsCheckedPropertyChanged();

        // Subscriptions from an earlier template still point at the previous buttons, so they are
        // disposed before new ones are made.
        _controlsSubscriptions?.Dispose();
        _controlsSubscriptions = [];
        // A radio button stays checked when clicked again, so with IsNullable on, clicking the
        // already-selected true button sets null, which unchecks both buttons.
        var trueButtonCheckedSubscription =
            Observable.FromEventPattern<RoutedEventArgs>(h => _trueButton.Click += h, h => _trueButton.Click -= h)
                    .Where(_ => IsNullable && IsChecked is true)
                    .Subscribe(_ => IsChecked = null);
        // The same deselect rule for the false button.
        var falseButtonCheckedSubscription =
            Observable.FromEventPattern<RoutedEventArgs>(h => _falseButton.Click += h, h => _falseButton.Click -= h)
                    .Where(_ => IsNullable && IsChecked is false)
                    .Subscribe(_ => IsChecked = null);
        // Any change on either button re-derives IsChecked from both; CombineLatest waits until
        // each button has reported a value, and the filter skips changes made by
        // OnIsCheckedPropertyChanged.
        var buttonsChangedSubscription =
            _falseButton.GetObservable(ToggleButton.IsCheckedProperty).CombineLatest(_trueButton.GetObservable(ToggleButton.IsCheckedProperty), (f, t) => (object)Unit.Default)
                    .Where(_ => !_ignoreChange)
                    .SubscribeDispatched(_ => SetIsCheckedPropertyBasedOnInternalButtonsState(), DispatcherPriority.Normal, admitUnorderedExecution: true);

        _controlsSubscriptions.Add(buttonsChangedSubscription);
        _controlsSubscriptions.Add(trueButtonCheckedSubscription);
        _controlsSubscriptions.Add(falseButtonCheckedSubscription);
    }

    private void SetIsCheckedPropertyBasedOnInternalButtonsState()
    {
        // Neither button checked gives null; if both are checked, the false button wins, e.g.
        // false=true and true=true gives false.
        if (_falseButton.IsChecked != true && _trueButton.IsChecked != true)
        {
            IsChecked = null;
            return;
        }

        if (_falseButton.IsChecked == true)
        {
            IsChecked = false;
            return;
        }

        if (_trueButton.IsChecked == true)
        {
            IsChecked = true;
            return;
        }

        IsChecked = null;
    }

    private void OnIsCheckedPropertyChanged()
    {
        try
        {
            _ignoreChange = true;

            // Before the template is applied there are no buttons, so the value is only stored;
            // the finally block still clears the flag.
            if (_falseButton is null || _trueButton is null)
            {
                return;
            }

            // Null unchecks both buttons rather than giving them an indeterminate state.
            if (IsChecked is null)
            {
                _falseButton.IsChecked = false;
                _trueButton.IsChecked = false;
                return;
            }

            // Otherwise the buttons take opposite states, e.g. IsChecked true sets the false
            // button to false and the true button to true.
            _falseButton.IsChecked = IsChecked is null ? null : !IsChecked;
            _trueButton.IsChecked = IsChecked;
        }
        finally
        {
            _ignoreChange = false;
        }
    }
}
