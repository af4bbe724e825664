/*
 * Tests the Options dialog and its parts under Avalonia's headless platform. A converter test
 * checks how back/forward jumps are labelled. The dialog test swaps in a container holding only an
 * event manager, then opens the dialog. It builds one hot-key grid row from the grid's template
 * columns in its own window, checks the tab headers and footer, and closes the dialog, restoring
 * the previous container in finally.
 */
using System.Globalization;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using Pelberia.Editor;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Events.Reactive;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.View.Abstraction;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.View.ValueConverters;

namespace Pelberia.Tests.Editor;

public class OptionsDialogTests
{
    // The back/forward buttons show their jump as sign, amount and unit letter; no operation shows nothing.
    [Fact]
    public void A_back_forward_amount_shows_as_signed_amount_and_unit()
    {
        var converter = new BackForwardButtonsAmountConverter();
        // SignedValue = -3 sets the shown amount after construction; the forward jump takes its +5
        // from the constructor.
        var back = new BackForwardOperation(default(ActionKeys), false, 0, BackForwardUnit.Seconds) { SignedValue = -3 };
        var forward = new BackForwardOperation(default(ActionKeys), true, 5, BackForwardUnit.Frames);

        // Back 3 seconds shows as "-3s" and forward 5 frames as "+5f": the sign, the amount and
        // the unit's first letter.
        Assert.Equal("-3s", converter.Convert(back, typeof(string), null!, CultureInfo.InvariantCulture));
        Assert.Equal("+5f", converter.Convert(forward, typeof(string), null!, CultureInfo.InvariantCulture));
        Assert.Equal(string.Empty, converter.Convert(null!, typeof(string), null!, CultureInfo.InvariantCulture));
    }

    // Tools > Options: the dialog opens with its general and hot-key tabs and its footer, and closes.
    [AvaloniaFact]
    public void The_options_dialog_shows_its_general_and_hotkey_tabs_and_closes()
    {
        // Only the event manager is registered, which is all the dialog resolves here.
        var container = new SplatDependencyInjectionContainer();
        container.RegisterSingleton<IEventManager, ReactiveEventManager>();
        var previous = DependencyResolver.Container;
        DependencyResolver.Container = container;
        try
        {
            var dialog = new OptionsDialog();
            dialog.Show();
            // A row of the hot-key grid shows the action's name and its primary and alternate key buttons.
            var action = new AppAction(ActionKeys.AddClip) { Description = "Add clip" };
            var row = new StackPanel();
            // Builds each template column's cell for the action and stacks them, so one grid row
            // can be checked outside the grid.
            foreach (var column in dialog.FindControl<OptionsHotkeysGridView>("PART_Hotkeys")!.Columns.OfType<DataGridTemplateColumn>())
                row.Children.Add(column.CellTemplate!.Build(action)!);
            // The action is the window's DataContext, so the built cells bind their name and keys
            // to it.
            var host = new Window { Content = row, DataContext = action };
            host.Show();
            Assert.Contains("Add clip", host.GetVisualDescendants().OfType<TextBlock>().Select(t => t.Text));
            // The primary and alternate key buttons are the only visible buttons 145 wide.
            Assert.Equal(2, host.GetVisualDescendants().OfType<Button>().Count(b => b.Width == 145 && b.IsVisible));
            host.Close();

            var tabs = dialog.GetLogicalDescendants().OfType<TabItem>().Select(t => t.Header).ToArray();
            // Exactly these two tab headers, in this order.
            Assert.Equal(new object[] { "General", "Hot keys" }, tabs);
            Assert.IsAssignableFrom<Control>(dialog.FindControl<ContentControl>("PART_Footer")!.Content);

            dialog.Close();
            Assert.False(dialog.IsVisible);
        }
        finally
        {
            // Puts back the static container even when an assertion fails.
            DependencyResolver.Container = previous;
        }
    }
}
