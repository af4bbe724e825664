using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Input;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// A text box that completes what is typed with the first suggestion starting with it (case
/// ignored); the completed part stays selected, so typing on replaces it.
/// </summary>
public class AutoSuggestTextBox : TextBox
{
    protected override Type StyleKeyOverride => typeof(TextBox);

    public IEnumerable<string>? Suggestions { get; set; }

    protected override void OnTextInput(TextInputEventArgs e)
    {
        base.OnTextInput(e);

        string typed = Text ?? string.Empty;
        // Only typing at the end completes; edits inside the text are left as they are.
        if (typed.Length == 0 || CaretIndex != typed.Length || Suggestions == null)
        {
            return;
        }

        string? match = Suggestions.FirstOrDefault(s => s.Length > typed.Length
            && s.StartsWith(typed, StringComparison.OrdinalIgnoreCase));
        if (match != null)
        {
            Text = typed + match.Substring(typed.Length);
            SelectionStart = typed.Length;
            SelectionEnd = Text.Length;
        }
    }
}
