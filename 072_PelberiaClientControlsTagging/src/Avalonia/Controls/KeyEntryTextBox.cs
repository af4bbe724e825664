/*
 * A text box that records one key press as a hotkey string instead of accepting typed text. A
 * tunneling key-down handler, registered to run even for handled events, converts each key through
 * AvaloniaKeyMap.ToHotKey and writes the result to both Text and the bindable KeyEntry. On macOS,
 * text input is also parsed into a single-key hotkey. The literal "None" is shown only while
 * focused and replaced by null otherwise.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using ReactiveUI;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Utilities;

namespace Pelberia.Client.Controls.Tagging.Avalonia.Controls;

public class KeyEntryTextBox : TextBox
{
    public KeyEntryTextBox()
    {
        InnerRightContent = null;
        AddHandler(KeyDownEvent, InputElement_OnKeyDown, RoutingStrategies.Tunnel, true);

        // Empty text still counts as assigned: "" passes both tests, so only null or the literal
        // "None" yields false.
        this.WhenAnyValue(x => x.Text)
            .Subscribe(x => IsHotkeyAssigned = Text is not null and not "None");
    }

    protected override Type StyleKeyOverride => typeof(TextBox);

    protected virtual bool IsOsx => PlatformHelper.IsOsx;

    /// <summary>
    /// The base method is not called, so typed characters are never inserted as ordinary text; off
    /// macOS, text input is ignored entirely.
    /// </summary>
    protected override void OnTextInput(TextInputEventArgs e)
    {
        if (IsOsx && e.Text.TryGetSingleKeyHotKeyFromTextInput(out string? hotkey))
        {
            SetTextIgnoringNone(hotkey);
            KeyEntry = hotkey;
        }
    }

    public static readonly DirectProperty<KeyEntryTextBox, string> KeyEntryProperty =
        AvaloniaProperty.RegisterDirect<KeyEntryTextBox, string>(
            nameof(KeyEntry),
            o => o.KeyEntry,
            (o, v) => o.KeyEntry = v,
            defaultBindingMode: BindingMode.OneWay,
            enableDataValidation: true
        );

    private string _keyEntry;

    public string KeyEntry
    {
        get => _keyEntry;
        set
        {
            // SetAndRaise returns true only when the value changes, so assigning the same hotkey
            // again leaves Text untouched; the key-down handler therefore sets Text itself first.
            if (SetAndRaise(KeyEntryProperty, ref _keyEntry, value))
            {
                SetTextIgnoringNone(KeyEntry);
            }
        }
    }

    public static readonly DirectProperty<KeyEntryTextBox, bool> IsHotkeyAssignedProperty =
        AvaloniaProperty.RegisterDirect<KeyEntryTextBox, bool>(
            nameof(IsHotkeyAssigned),
            o => o.IsHotkeyAssigned,
            (o, v) => o.IsHotkeyAssigned = v
        );

    private bool _isHotkeyAssigned;

    private bool IsHotkeyAssigned
    {
        get => _isHotkeyAssigned;
        set => SetAndRaise(IsHotkeyAssignedProperty, ref _isHotkeyAssigned, value);
    }

    /// <summary>
    /// Only results for KeyEntry are shown as errors here; results for other properties are dropped
    /// because the base method is not called.
    /// </summary>
    protected override void UpdateDataValidation(AvaloniaProperty property, BindingValueType state, Exception? error)
    {
        if (property == KeyEntryProperty)
        {
            DataValidationErrors.SetError(this, error);
        }
    }

    private void InputElement_OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (SkipModifierKeys(e))
        {
            e.Handled = true;
            return;
        }

        SetTextIgnoringNone(AvaloniaKeyMap.ToHotKey(e, false).ToString());
        KeyEntry = AvaloniaKeyMap.ToHotKey(e, false).ToString();
        e.Handled = true;
    }

    protected override void OnLostFocus(RoutedEventArgs e)
    {
        if (DataValidationErrors.GetHasErrors(this))
        {
            // When this changes the value, the setter also clears Text.
            KeyEntry = "";
        }

        if (Text == "None")
        {
            Text = null;
        }

        base.OnLostFocus(e);
    }

    protected override void OnGotFocus(GotFocusEventArgs e)
    {
        // Restores text hidden on blur: a KeyEntry of "None" is null in Text while unfocused and
        // shows as "None" again on focus.
        if (Text == null && !string.IsNullOrEmpty(KeyEntry))
        {
            Text = KeyEntry;
        }

        base.OnGotFocus(e);
    }

    private bool SkipModifierKeys(KeyEventArgs e)
    {
        // && binds tighter than ||, so this is true either off macOS with Meta held, or when the
        // key maps to Key.None; it reads PlatformHelper directly, not the overridable IsOsx.
        return !PlatformHelper.IsOsx && e.KeyModifiers.HasFlag(KeyModifiers.Meta) ||
               AvaloniaKeyMap.ToHotKey(e, false).Key == Pelberia.Client.Skia.Services.Key.None;
    }

    private void SetTextIgnoringNone(string text)
    {      
        if (IsFocused)
        {
            Text = text;
        }
        else 
        {
            Text = text == "None" ? null : text;
        }
    }
}
