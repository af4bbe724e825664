/*
 * Validates a TextBox's text against a list of IValidationRule objects and decides when that text
 * is pushed to the two-way bound Text property. Text edits are throttled, validated on the main
 * thread, shown through DataValidationErrors and kept in _lastErrors. With the default LostFocus
 * trigger, valid text is committed on Enter or LostFocus; with any other trigger, each valid
 * change is committed at once. Escape, or leaving the visual tree while errors remain, restores
 * the value captured on initialisation and focus.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Metadata;
using Avalonia.Xaml.Interactivity;
using ReactiveUI;
using Pelberia.Client.Validation;

namespace Pelberia.Themes.Avalonia.Behaviors.Validation;

public class BindingValidationRulesTextBoxBehavior : Behavior<TextBox>
{
    public bool ResetOnEscPressed { get; set; } = true;

    /// <summary>
    /// The Content attribute lets rules be written as XAML children of the behaviour; they run in
    /// collection order.
    /// </summary>
    [Content]
    public Collection<IValidationRule> ValidationRules { get; } = new ();
    private string? _text;
    private IDisposable? _textChangedSubscription;
    /// <summary>
    /// Restored by Escape and by an invalid detach; captured on Initialized, on attach when the box
    /// is already initialized, and on every GotFocus.
    /// </summary>
    private string? _initialValue;
    private TextBox? _associatedTextBox;
    /// <summary>
    /// Errors from the latest validation; a non-empty list means the box holds text that failed the
    /// rules.
    /// </summary>
    private List<string> _lastErrors = new();


    /// <summary>
    /// The binding's setter drops values while the box is hidden or absent, and drops null unless
    /// the box has focus, so a null from the source never clears an unfocused box. TwoWay by
    /// default, so assigning Text writes to the source.
    /// </summary>
    public static readonly DirectProperty<BindingValidationRulesTextBoxBehavior, string?> TextProperty
        = AvaloniaProperty.RegisterDirect<BindingValidationRulesTextBoxBehavior, string?>(
            nameof(Text),
            o => o.Text,
            (o, v) =>
            {
                if (o.AssociatedObject?.IsVisible != true) return;
                if (v != null || o.AssociatedObject?.IsFocused == true)
                    o.Text = v;
            },
            defaultBindingMode: BindingMode.TwoWay,
            enableDataValidation: true);

    public static readonly StyledProperty<UpdateSourceTrigger> UpdateSourceTriggerProperty =
        AvaloniaProperty.Register<BindingValidationRulesTextBoxBehavior, UpdateSourceTrigger>(
            nameof(UpdateSourceTrigger),
            defaultBindingMode: BindingMode.OneWay,
            defaultValue: UpdateSourceTrigger.LostFocus
        );

    public string? Text
    {
        get => _text;
        set => SetAndRaise(TextProperty, ref _text, value);
    }

    public UpdateSourceTrigger UpdateSourceTrigger
    {
        get => GetValue(UpdateSourceTriggerProperty);
        set => SetValue(UpdateSourceTriggerProperty, value);
    }

    /// <summary>
    /// Every other trigger, including Default and PropertyChanged, selects commit-on-change, where
    /// each valid throttled change is pushed at once.
    /// </summary>
    private bool CommitOnLostFocus => UpdateSourceTrigger == UpdateSourceTrigger.LostFocus;

    static BindingValidationRulesTextBoxBehavior()
    {
        // Any Text change, from the binding or from a commit, is copied into the box; after a
        // commit the box already holds that text, so nothing changes.
        TextProperty.Changed.Subscribe(e => ((BindingValidationRulesTextBoxBehavior)e.Sender)
            .OnBindingValueChanged(e.OldValue.Value, e.NewValue.Value));
    }

    protected override void OnAttached()
    {
        if (AssociatedObject != null)
        {
            // Throttle waits until edits pause for 25 ms, so typing "abc" quickly validates once,
            // for "abc"; it emits on a timer thread, hence ObserveOn back to the main thread.
            _textChangedSubscription = AssociatedObject
                .GetObservable(TextBox.TextProperty)
                .Throttle(TimeSpan.FromMilliseconds(25))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(k => OnTextChanged());

            _associatedTextBox = AssociatedObject;
            AssociatedObject.Initialized += AssociatedObject_Initialized;
            AssociatedObject.DetachedFromVisualTree += AssociatedObject_DetachedFromVisualTree;
            AssociatedObject.AddHandler(InputElement.GotFocusEvent, OnGotFocus, RoutingStrategies.Tunnel);
            AssociatedObject.AddHandler(InputElement.KeyDownEvent, OnKeyDown, RoutingStrategies.Tunnel);
            AssociatedObject.AddHandler(InputElement.LostFocusEvent, OnLostFocus, RoutingStrategies.Tunnel);

            // A box that was already initialized raises no Initialized event for this
            // subscription, so its text is captured here.
            if (AssociatedObject.IsInitialized)
                CaptureInitialValue();
        }

        base.OnAttached();
    }

    protected override void OnDetaching()
    {
        _textChangedSubscription?.Dispose();

        if (AssociatedObject != null)
        {
            AssociatedObject.Initialized -= AssociatedObject_Initialized;
            AssociatedObject.DetachedFromVisualTree -= AssociatedObject_DetachedFromVisualTree;
            AssociatedObject.RemoveHandler(InputElement.GotFocusEvent, OnGotFocus);
            AssociatedObject.RemoveHandler(InputElement.KeyDownEvent, OnKeyDown);
            AssociatedObject.RemoveHandler(InputElement.LostFocusEvent, OnLostFocus);
        }

        base.OnDetaching();
    }

    /// <summary>
    /// The routed handlers are removed here (and in OnDetaching); Interaction detaches the behaviour
    /// with the box and attaches it again, so OnAttached adds them back. A detach with pending
    /// errors reverts the box.
    /// </summary>
    private void AssociatedObject_DetachedFromVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
    {
        _associatedTextBox!.RemoveHandler(InputElement.GotFocusEvent, OnGotFocus);
        _associatedTextBox!.RemoveHandler(InputElement.KeyDownEvent, OnKeyDown);
        _associatedTextBox!.RemoveHandler(InputElement.LostFocusEvent, OnLostFocus);
        // Unsubscribing itself means this handler reverts at most once per attach.
        _associatedTextBox!.DetachedFromVisualTree -= AssociatedObject_DetachedFromVisualTree;
        RevertOnDetachIfInvalid();
    }

    protected void RevertOnDetachIfInvalid()
    {
        if (_lastErrors.Count > 0)
        {
            // In LostFocus mode invalid text never reached the source, so only the box reverts. In
            // commit-on-change mode valid steps were pushed, e.g. "12" then "12x" leaves the
            // source at "12", so the source resets too.
            RevertToInitialValue(revertSource: !CommitOnLostFocus);
        }
    }

    private void AssociatedObject_Initialized(object? sender, EventArgs e)
    {
        HandleInitialized();
    }

    protected void HandleInitialized()
    {
        CaptureInitialValue();
    }

    private void OnGotFocus(object? sender, GotFocusEventArgs e)
    {
        HandleGotFocus();
    }

    protected void HandleGotFocus()
    {
        CaptureInitialValue();
    }

    protected void CaptureInitialValue()
    {
        _initialValue = AssociatedObject?.Text;
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (ResetOnEscPressed && e.Key == Key.Escape)
        {
            RevertToInitialValue(revertSource: !CommitOnLostFocus);
            return;
        }

        if (CommitOnLostFocus && e.Key == Key.Enter)
        {
            TryCommitToSource();
        }
    }

    private void OnLostFocus(object? sender, RoutedEventArgs e)
    {
        HandleLostFocusCommit();
    }

    protected void HandleLostFocusCommit()
    {
        if (CommitOnLostFocus)
        {
            TryCommitToSource();
        }
    }

    /// <summary>
    /// Errors are cleared and set again on every throttled change, so they always match the current
    /// text.
    /// </summary>
    protected void OnTextChanged()
    {
        if (AssociatedObject == null)
            return;

        var errors = GetValidationErrors();

        DataValidationErrors.ClearErrors(AssociatedObject);
        if (errors.Count > 0)
        {
            DataValidationErrors.SetErrors(AssociatedObject, errors);
        }

        if (errors.Count == 0 && !CommitOnLostFocus)
        {
            Text = AssociatedObject.Text;
        }

        // Stored even when empty, so a valid change cancels the revert on detach.
        _lastErrors = errors;
    }

    /// <summary>
    /// Validates afresh instead of trusting _lastErrors, because the throttled check for the last
    /// keystroke may still be pending within its 25 ms.
    /// </summary>
    protected void TryCommitToSource()
    {
        if (AssociatedObject == null || !CommitOnLostFocus)
            return;

        var errors = GetValidationErrors();

        DataValidationErrors.ClearErrors(AssociatedObject);
        if (errors.Count > 0)
        {
            DataValidationErrors.SetErrors(AssociatedObject, errors);
            _lastErrors = errors;
            return;
        }

        _lastErrors = new List<string>();
        Text = AssociatedObject.Text;
    }

    private void RevertToInitialValue(bool revertSource)
    {
        if (AssociatedObject == null)
            return;

        // This change reaches the throttled subscription, so the restored value is validated again
        // about 25 ms later and shows errors if it fails a rule.
        AssociatedObject.Text = _initialValue;
        DataValidationErrors.ClearErrors(AssociatedObject);
        _lastErrors = new List<string>();

        if (revertSource)
        {
            Text = _initialValue;
        }
    }

    protected virtual List<string> GetValidationErrors()
    {
        var errors = new List<string>();

        // Every rule runs, not only until the first failure, so two failing rules give two
        // messages in rule order; each rule also receives the box's DataContext.
        foreach (var validationRule in ValidationRules)
        {
            var result = validationRule.Validate(AssociatedObject!.Text, AssociatedObject!.DataContext);
            if (!result.IsValid)
                errors.Add(result.Message!);
        }

        return errors;
    }

    private void OnBindingValueChanged(string? oldValue, string? newValue)
    {
        if (AssociatedObject != null)
        {
            AssociatedObject.Text = newValue;
        }
    }
}
