/*
 * This behavior keeps a TextBox in sync with a two-way bindable Text property, and writes back
 * only text that passes every rule in ValidationRules. Edits in the box are throttled by 25 ms and
 * moved to the main-thread scheduler. Each rule then gets the box's text and DataContext, and
 * failing messages go to the box as DataValidationErrors and raise HasErrors. Values assigned to
 * Text go into the box through a static Changed subscription. Escape restores the text captured
 * when the box raised Initialized.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Xaml.Interactivity;
using ReactiveUI;
using Pelberia.Client.Validation;
using System.Reactive.Linq;

namespace Pelberia.Themes.Avalonia.Behaviors.Validation;

internal class SimpleBindingValidationRulesTextBoxBehavior : Behavior<TextBox>
{
    #region Fields

    private string _text;
    private IDisposable _textChangedSubscription;
    /// <summary>
    /// Holds the text the box had when it raised Initialized, and stays null until that event
    /// fires; Escape restores this value.
    /// </summary>
    private string _initialValue;
    /// <summary>
    /// Kept so the visual-tree detach handler can reach the box.
    /// </summary>
    private TextBox _associatedTextBox;
    private bool _hasErrors;

    /// <summary>
    /// TwoWay by default, so a bound source receives validated text and can push its own values
    /// into the box.
    /// </summary>
    public static readonly DirectProperty<SimpleBindingValidationRulesTextBoxBehavior, string> TextProperty =
        AvaloniaProperty.RegisterDirect<SimpleBindingValidationRulesTextBoxBehavior, string>("Text", o => o.Text, (o, v) => o.Text = v, unsetValue: null, defaultBindingMode: BindingMode.TwoWay);

    public static readonly DirectProperty<SimpleBindingValidationRulesTextBoxBehavior, bool> HasErrorsProperty =
        AvaloniaProperty.RegisterDirect<SimpleBindingValidationRulesTextBoxBehavior, bool>("HasErrors", o => o.HasErrors, (o, v) => o.HasErrors = v, unsetValue: false, defaultBindingMode: BindingMode.OneWay);

    #endregion

    #region Constructor

    static SimpleBindingValidationRulesTextBoxBehavior()
    {
        // This single static subscription serves every instance; each change to Text, whether from
        // a binding or from code, is routed into that instance's box.
        TextProperty.Changed.Subscribe(e => ((SimpleBindingValidationRulesTextBoxBehavior)e.Sender).OnTextChanged(e.NewValue.Value));
    }

    #endregion

    #region Public Properties

    public string Text
    {
        get { return _text; }
        set { SetAndRaise(TextProperty, ref _text, value); }
    }

    public bool HasErrors
    {
        get { return _hasErrors; }
        set { SetAndRaise(HasErrorsProperty, ref _hasErrors, value); }
    }

    public bool ResetOnEscPressed { get; set; } = true;

    public Collection<IValidationRule> ValidationRules { get; } = new Collection<IValidationRule>();

    #endregion

    #region Protected Methods

    protected override void OnAttached()
    {
        if (AssociatedObject != null)
        {
            // The box is seeded before subscribing; GetObservable emits the current value on
            // subscribe, so the seeded text is also validated once the throttle elapses.
            AssociatedObject.Text = Text;

            // Only the last change in a 25 ms burst is handled; ObserveOn is needed because
            // Throttle emits on a timer thread while the handler touches the control.
            _textChangedSubscription = AssociatedObject
                .GetObservable(TextBox.TextProperty)
                .Throttle(TimeSpan.FromMilliseconds(25))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(k => OnTextBoxTextChanged());
            _associatedTextBox = AssociatedObject;
            AssociatedObject.Initialized += OnTextBoxInitialized;
            AssociatedObject.DetachedFromVisualTree += OnTextBoxDetachedFromVisualTree;

            // Tunnel routing lets this handler see Escape before the TextBox's own key handling.
            AssociatedObject.AddHandler(InputElement.KeyDownEvent, OnKeyDown, RoutingStrategies.Tunnel);
        }

        base.OnAttached();
    }

    protected override void OnDetaching()
    {
        _textChangedSubscription?.Dispose();
        AssociatedObject.Initialized -= OnTextBoxInitialized;
        AssociatedObject.DetachedFromVisualTree -= OnTextBoxDetachedFromVisualTree;
        AssociatedObject.RemoveHandler(InputElement.KeyDownEvent, OnKeyDown);

        base.OnDetaching();
    }

    #endregion

    #region Private Methods

    private void OnTextBoxDetachedFromVisualTree(object sender, VisualTreeAttachmentEventArgs e)
    {
        // Only the key handler and this handler are removed here; the text subscription lives
        // until OnDetaching.
        _associatedTextBox.RemoveHandler(InputElement.KeyDownEvent, OnKeyDown);
        _associatedTextBox.DetachedFromVisualTree -= OnTextBoxDetachedFromVisualTree;
    }

    private void OnTextBoxInitialized(object sender, EventArgs e)
    {
        _initialValue = ((TextBox)sender).Text;
    }

    private void OnKeyDown(object sender, KeyEventArgs e)
    {
        if (ResetOnEscPressed && e.Key == Key.Escape)
        {
            // Setting Text flows back into the box through OnTextChanged; a Text already equal to
            // the initial value raises no change, so the box is set too. The throttled
            // subscription then validates the restored text.
            Text = _initialValue;
            OnTextChanged(_initialValue);
        }
    }

    private void OnTextBoxTextChanged()
    {
        // Every failing rule contributes its message, not just the first.
        var errors = new List<string>();

        foreach (var validationRule in ValidationRules)
        {
            // Rules see the box's current text, which can differ from Text while the input is
            // invalid.
            var validationResult = validationRule.Validate(AssociatedObject.Text, AssociatedObject.DataContext);
            if (!validationResult.IsValid)
            {
                errors.Add(validationResult.Message);
            }
        }

        // Invalid input is never written back, so the bound source keeps the last valid value. For
        // example, if a rule rejects "12:7", Text stays at its previous "12:00".
        if (errors.Count == 0)
        {
            Text = AssociatedObject.Text;
        }

        // Clearing first removes stale messages once the input becomes valid.
        DataValidationErrors.ClearErrors(AssociatedObject);

        if (errors.Count > 0)
        {
            DataValidationErrors.SetErrors(AssociatedObject, errors);
        }

        // With no rules, errors stays empty, every text is written back and HasErrors is false.
        HasErrors = errors.Count > 0;
    }

    private void OnTextChanged(string newValue)
    {
        // Text can change before attach or after detach, when there is no box.
        if (AssociatedObject != null)
        {
            AssociatedObject.Text = newValue;
        }
    }

    #endregion
}
