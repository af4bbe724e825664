/*
 * Headless Avalonia tests of theme controls: the order of rename commands in EditableListBox,
 * ToolBar overflow, an Accordion attached a second time, and a validation behaviour that Escape
 * resets. Each test builds its controls in code. ToolBar and Accordion get minimal
 * FuncControlTemplate templates, so no theme is needed. The controls are driven by raising key
 * events, by measuring and arranging them, or by showing them in a Window and running dispatcher
 * jobs.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Templates;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.ReactiveUI;
using Avalonia.Threading;
using Avalonia.Xaml.Interactivity;
using ReactiveUI;
using System.Collections.ObjectModel;
using Pelberia.Client.Validation;
using Pelberia.Themes.Avalonia.Behaviors.Validation;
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

        // Setting EditingItem starts the edit and runs BeginningEditCommand with the item. Escape
        // then runs the cancel command before the end command and clears EditingItem.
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
        // Three tools 40 wide need 120, but only 90 is given, so one tool must leave. The marked
        // tool at index 1 goes, and the second plain tool moves up to x 40.
        toolBar.Measure(new Size(90, 40));
        toolBar.Arrange(new Rect(0, 0, 90, 40));

        // An overflowed item is arranged at or past the bar's right edge, out of view.
        Assert.True(toolBar.ContainerFromIndex(1)!.Bounds.X >= toolBar.Bounds.Width);
        Assert.Equal(40, toolBar.ContainerFromIndex(2)!.Bounds.X);
    }

    // The accordion's tab is switched away and back: a change of its height afterwards still fits the
    // opened section to it.
    [AvaloniaFact]
    public void An_accordion_attached_again_still_fits_its_opened_section_to_its_height()
    {
        var (opened, closed) = (new Expander { IsExpanded = true }, new Expander());
        // The minimal template places both expanders in a StackPanel.
        var accordion = new Accordion { Template = new FuncControlTemplate<Accordion>((_, _) => new StackPanel { Children = { opened, closed } }) };
        var tab = new Border { Height = 400, Child = accordion };
        var window = new Window { Content = tab };
        window.Show();

        // Taking the accordion out and putting it back detaches it and attaches it again. The
        // height change after that must still reach it.
        tab.Child = null;
        tab.Child = accordion;
        tab.Height = 300;
        Dispatcher.UIThread.RunJobs();

        // The opened section's MaxHeight is the new height of 300 minus the closed expander's
        // height.
        Assert.Equal(300 - closed.Bounds.Height, opened.MaxHeight);
    }

    // Text that breaks a rule is typed over a box's first value and Escape is pressed: the box shows
    // its first value again, with no errors.
    [AvaloniaFact]
    public void Escape_after_invalid_text_shows_the_first_value_again()
    {
        var scheduler = RxApp.MainThreadScheduler;
        // The ReactiveUI main thread scheduler is set to Avalonia's, so the behavior's scheduled
        // work runs in Dispatcher.UIThread.RunJobs. The finally block restores the previous
        // scheduler.
        RxApp.MainThreadScheduler = AvaloniaScheduler.Instance;
        try
        {
            // The behavior type is found by its name and driven through reflection via its
            // ValidationRules, Text and HasErrors properties.
            var type = typeof(NotEmptyStringValidationRule).Assembly.GetType("Pelberia.Themes.Avalonia.Behaviors.Validation.SimpleBindingValidationRulesTextBoxBehavior")!;
            var behavior = (Behavior)Activator.CreateInstance(type)!;
            ((Collection<IValidationRule>)type.GetProperty("ValidationRules")!.GetValue(behavior)!).Add(new NotEmptyStringValidationRule());
            // 12 is the box's first value, the one Escape should bring back.
            type.GetProperty("Text")!.SetValue(behavior, "12");
            var box = new TextBox();
            Interaction.GetBehaviors(box).Add(behavior);
            new Window { Content = box }.Show();
            bool HasErrors() => (bool)type.GetProperty("HasErrors")!.GetValue(behavior)!;
            // Polls HasErrors up to 100 times, 10 ms apart, running dispatcher jobs each time. If
            // the state never arrives, it gives up after about a second and leaves the final
            // assertion to report the failure.
            void WaitFor(bool errors)
            {
                for (var i = 0; i < 100 && HasErrors() != errors; i++)
                {
                    Thread.Sleep(10);
                    Dispatcher.UIThread.RunJobs();
                }
            }

            // An empty string breaks NotEmptyStringValidationRule, so the test waits for errors
            // before it presses Escape.
            box.Text = "";
            WaitFor(true);
            box.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, Key = Key.Escape });
            WaitFor(false);

            Assert.Equal(("12", false), (box.Text, HasErrors()));
        }
        finally
        {
            RxApp.MainThreadScheduler = scheduler;
        }
    }
}
