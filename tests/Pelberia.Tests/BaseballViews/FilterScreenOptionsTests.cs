using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Pelberia.Baseball.App.DataFilters;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Tests.Baseball;
using Pelberia.Tests.BaseballApp;
using ReactiveUI;

namespace Pelberia.Tests.BaseballViews;

// The Game day of the week and Pickoff attempts screens list their options as check boxes: the seven days with
// Midweek and Weekend, and the pitcher's and the catcher's attempts, outs and errors by base.
public class FilterScreenOptionsTests
{
    static int CheckBoxes(Control view, object viewModel)
    {
        view.DataContext = viewModel;
        var window = new Window();
        window.Styles.Add(new Avalonia.Themes.Fluent.FluentTheme());
        window.Content = view;
        window.Show();
        Dispatcher.UIThread.RunJobs();
        var count = view.GetVisualDescendants().OfType<CheckBox>().Count();
        window.Close();
        return count;
    }

    [AvaloniaFact]
    public void The_day_of_the_week_and_pickoff_screens_list_their_options()
    {
        var states = new MessageBusDataFilterStateProvider(new MessageBus());
        var days = new GameDayOfTheWeekDataFilterViewModel(states) { Model = RangeDataFilterViewModelTests.NewFilter() };
        var pickoffs = new PickoffAttemptsFilterViewModel(states, FakeOf.Create<IConfigurationProvider>(("IsBaseball", true))) { Model = RangeDataFilterViewModelTests.NewFilter() };

        Assert.Equal(9, CheckBoxes(new GameDayOfTheWeekFilterView(), days));
        Assert.Equal(24, CheckBoxes(new PickoffAttemptsFilterView(), pickoffs));
    }
}
