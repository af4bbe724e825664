using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Tests.BaseballApp;
using ReactiveUI;

namespace Pelberia.Tests.Baseball;

// The filter menu's Batting order opens a screen of its own (none was registered for its view model, so picking it
// stopped with 'No view is registered'): a check box a lineup slot, and checking one selects that slot.
public class BattingOrderFilterScreenTests
{
    [AvaloniaFact]
    public void The_batting_order_screen_has_a_check_box_a_lineup_slot()
    {
        var filter = RangeDataFilterViewModelTests.NewFilter();
        var events = new[] { 3, 3, 7 }.Select(n => FakeOf.Create<IMultiGameAtBatEvent>(("BatterShift.BatOrder", n))).ToArray();
        filter.BattingOrderFilter.CreateFacets(events, false);
        filter.BattingOrderFilter.BeginEdit();
        var viewType = typeof(Pelberia.Baseball.App.DataFilters.OutsFilterView).Assembly.GetTypes()
            .Single(t => typeof(IViewFor<BattingOrderViewModel>).IsAssignableFrom(t) && !t.IsAbstract);
        var view = (Control)Activator.CreateInstance(viewType)!;
        view.DataContext = new BattingOrderViewModel(new MessageBusDataFilterStateProvider(new MessageBus())) { Model = filter };
        var window = new Window();
        window.Styles.Add(new Avalonia.Themes.Fluent.FluentTheme());
        window.Content = view;
        window.Show();
        Dispatcher.UIThread.RunJobs();

        var boxes = view.GetVisualDescendants().OfType<CheckBox>().ToArray();
        Assert.Equal(Enumerable.Range(1, 9).Select(n => n.ToString()), boxes.Select(b => b.Content?.ToString()));
        boxes[2].IsChecked = true;
        Assert.Equal(new[] { 3 }, filter.BattingOrderFilter.AllFacets.Select((f, i) => (f, Slot: i + 1)).Where(s => s.f.IsSelected).Select(s => s.Slot));
        window.Close();
    }
}
