/*
 * Drives SearchBar's inner TextBox with raised key-down events in a headless Avalonia app, then
 * checks what reached SearchCommand and what is left in SearchText.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using ReactiveUI;
using Pelberia.Editor.View.Controls;

namespace Pelberia.Tests.Editor;

public class SearchBarTests
{
    [AvaloniaFact]
    public void Enter_searches_for_the_typed_text_and_escape_clears_it()
    {
        var searched = new List<string?>();
        var bar = new SearchBar { SearchCommand = ReactiveCommand.Create<string?>(searched.Add) };
        var box = (TextBox)bar.Content!;

        box.Text = "Offense";
        box.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, Key = Key.Enter });
        box.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, Key = Key.Escape });

        // Escape clears the text without running the command, so only the Enter search is
        // recorded.
        Assert.Equal(new[] { "Offense" }, searched);
        Assert.Equal(string.Empty, bar.SearchText);
    }
}
