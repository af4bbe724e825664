using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using ReactiveUI;
using Pelberia.Client.Validation;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
///     A control that displays editable textual data.
/// </summary>
public class TextBoxEx : TextBox
{
    protected override Type StyleKeyOverride => typeof(TextBox);

    public event EventHandler<string>? TextCommitted;

    /// <summary>
    /// Holds the last committed text. Setting it also replaces Text through the constructor
    /// subscription.
    /// </summary>
    public static readonly StyledProperty<string?> ValidTextProperty =
        AvaloniaProperty.Register<TextBoxEx, string?>(
            nameof(ValidText),
            defaultBindingMode: BindingMode.TwoWay,
            validate: null);

    public static readonly StyledProperty<bool> CommitWhenLostFocusProperty =
        AvaloniaProperty.Register<TextBoxEx, bool>(
            nameof(CommitWhenLostFocus),
            true);

    public bool CommitWhenLostFocus
    {
        get => GetValue(CommitWhenLostFocusProperty);
        set => SetValue(CommitWhenLostFocusProperty, value);
    }

    /// <summary>
    ///     Gets or sets the text that was recently committed.
    /// </summary>
    public string? ValidText
    {
        get => GetValue(ValidTextProperty);
        set => SetValue(ValidTextProperty, value);
    }

    /// <summary>
    ///     Gets or sets validation rules for the input.
    /// </summary>
    public IList<IValidationRule> ValidationRules { get; set; } = new List<IValidationRule>();

    public TextBoxEx()
    {
        // Validation runs on every text change, so error display is live while typing, not only on
        // commit.
        this.WhenAnyValue(x => x.Text)
            .Subscribe(_ => { Validate(); });

        this.WhenAnyValue(x => x.ValidText)
            .Subscribe(validText => { Text = validText; });
    }

    /// <inheritdoc />
    protected override void OnLostFocus(RoutedEventArgs e)
    {
        // Losing focus to the text box's own open context menu does not end editing; otherwise,
        // using copy or paste would commit or cancel the edit.
        if (ContextMenu?.IsOpen != true)
        {
            EndEditing();
        }

        base.OnLostFocus(e);
    }

    /// <inheritdoc />
    protected override void OnKeyUp(KeyEventArgs e)
    {
        base.OnKeyUp(e);

        // Escape restores the committed text and Return tries to commit. Both then clear focus;
        // the text is already settled at that point.
        if (e.Key == Key.Escape)
        {
            CancelEditing();
            Unfocus();
        }
        else if (e.Key == Key.Return)
        {
            TryCommitEditing();
            Unfocus();
        }
    }

    /// <summary>
    ///     Cancels the editing process in the control.
    /// </summary>
    protected virtual void CancelEditing()
    {
        Text = ValidText;
        OnEditingEnded();
    }

    /// <summary>
    ///     Tries to commit changes made in the UI.
    /// </summary>
    protected virtual void TryCommitEditing()
    {
        // Unchanged text ends editing without validating again or raising TextCommitted.
        if (ValidText == Text)
        {
            OnEditingEnded();
            return;
        }

        // Invalid text is discarded and replaced by the last committed text, not kept for further
        // correction.
        if (!Validate())
        {
            CancelEditing();
            return;
        }

        // ValidText is set before the event is raised, so handlers see the new committed value.
        ValidText = Text;
        TextCommitted?.Invoke(this, ValidText!);
        OnEditingEnded();
    }

    /// <summary>
    /// Handles end of editing depending on the commit settings.
    /// </summary>
    protected void EndEditing()
    {
        if (CommitWhenLostFocus)
        {
            TryCommitEditing();
        }
        else
        {
            CancelEditing();
        }
    }

    protected virtual void OnEditingEnded()
    {
    }

    /// <summary>
    /// Runs validations on the content of the <see cref="TextBox"/>.
    /// </summary>
    /// <returns>True if all rules are passed. Otherwise false.</returns>
    private bool Validate()
    {
        var textMessage = new List<string>();
        foreach (var rule in ValidationRules)
        {
            var validate = rule.Validate(Text, DataContext);
            if (!validate.IsValid)
            {
                textMessage.Add(validate.Message);
            }
        }

        // Earlier errors are cleared first so fixed input drops its messages. The result relies on
        // the control's error state, which holds every message from the rules that failed.
        DataValidationErrors.ClearErrors(this);
        if (textMessage.Count > 0)
        {
            DataValidationErrors.SetErrors(this, textMessage);
        }

        return !DataValidationErrors.GetHasErrors(this);
    }
    
    private void Unfocus()
    {
        TopLevel.GetTopLevel(this)?.FocusManager?.ClearFocus();
    }
}
