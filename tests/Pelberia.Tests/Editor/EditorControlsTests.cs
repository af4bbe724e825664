using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Templates;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using ReactiveUI;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Tests.Editor;

public class EditorControlsTests
{
    [AvaloniaFact]
    public void Renaming_in_the_list_begins_with_the_item_and_escape_cancels_before_it_ends()
    {
        var calls = new List<string>();
        var list = new EditableListBox
        {
            BeginningEditCommand = ReactiveCommand.Create<object>(item => calls.Add($"begin {item}")),
            EditCanceledCommand = ReactiveCommand.Create(() => calls.Add("cancel")),
            EditEndedCommand = ReactiveCommand.Create(() => calls.Add("end")),
        };

        list.EditingItem = "Offense";
        list.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, Key = Key.Escape });

        Assert.Equal(new[] { "begin Offense", "cancel", "end" }, calls);
        Assert.Null(list.EditingItem);
    }

    [AvaloniaFact]
    public void A_tool_bar_too_narrow_leaves_out_the_items_marked_for_overflow_first()
    {
        Button Tool() => new() { Width = 40, Height = 20 };
        var (first, second, marked) = (Tool(), Tool(), Tool());
        ToolBar.SetIsPreferredDuringOverflow(marked, true);
        var toolBar = new ToolBar
        {
            Template = new FuncControlTemplate<ToolBar>((bar, scope) => new ItemsPresenter { Name = "PART_ItemsPresenter", ItemsPanel = bar.ItemsPanel }.RegisterInNameScope(scope)),
            ItemsSource = new[] { first, marked, second },
        };
        toolBar.Measure(new Size(90, 40));
        toolBar.Arrange(new Rect(0, 0, 90, 40));

        Assert.True(toolBar.ContainerFromIndex(1)!.Bounds.X >= toolBar.Bounds.Width);
        Assert.Equal(40, toolBar.ContainerFromIndex(2)!.Bounds.X);
    }

    // The accordion's tab is switched away and back: a change of its height afterwards still fits the
    // opened section to it.
    [AvaloniaFact]
    public void An_accordion_attached_again_still_fits_its_opened_section_to_its_height()
    {
        var (opened, closed) = (new Expander { IsExpanded = true }, new Expander());
        var accordion = new Accordion { Template = new FuncControlTemplate<Accordion>((_, _) => new StackPanel { Children = { opened, closed } }) };
        var tab = new Border { Height = 400, Child = accordion };
        var window = new Window { Content = tab };
        window.Show();

        tab.Child = null;
        tab.Child = accordion;
        tab.Height = 300;
        Dispatcher.UIThread.RunJobs();

        Assert.Equal(300 - closed.Bounds.Height, opened.MaxHeight);
    }
}
