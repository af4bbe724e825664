using System.Reflection;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Pelberia.Baseball.App;
using Pelberia.Baseball.App.MultiGame;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Scouting;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Baseball.Data.Offline;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Security;
using Pelberia.Common.Services;
using ReactiveUI;
using Splat;
using Empty = Pelberia.Tests.BaseballApp.ApplicationControllerTests.NoOffline;

namespace Pelberia.Tests.BaseballApp;

public class MultiGameViewLayoutTests
{
    static T None<T>() where T : class => DispatchProxy.Create<T, Empty>();

    // The router finds the multi-game screen's view for its view model (by the IViewFor the app registers), and it lays out.
    [AvaloniaFact]
    public void The_multi_game_view_model_gets_its_view_and_it_lays_out()
    {
        var bus = MessageBus.Current;
        var appState = new ApplicationController(new Lazy<IBaseballDataProvider>(() => null!), None<IBaseballAuthenticationService>(), None<IOfflineConfiguration>());
        var vm = new MultiGameViewModel(None<IDataService>(), new MessageBusMultiGameDataFilterStateProvider(bus), new MessageBusNavigationStateProvider(bus),
            new MessageBusMultiGameStateProvider(bus), new MessageBusMainMenuStateProvider(bus), None<IZoneSprayChartNamingService>(), None<IChartsSettingsService>(),
            new MessageBusSavedReportStateProvider(bus), None<INotificationService>(), None<IDbConstantsService>(), appState, None<IConfigurationProvider>(), None<IScoutingContextBuilder>());
        Locator.CurrentMutable.Register(() => new MultiGameView(), typeof(IViewFor<IMultiGameViewModel>));

        var view = ViewLocator.Current.ResolveView<IRoutableViewModel>(vm);
        view!.ViewModel = vm;
        var window = new Window { Content = view, Width = 1000, Height = 700 };
        window.Show();
        Dispatcher.UIThread.RunJobs();

        var shown = Assert.IsType<MultiGameView>(view);
        Assert.Same(vm, shown.DataContext);
        Assert.Equal(1000, shown.Bounds.Width);
        // The data filter panel sits in the side expander, closed: its open button shows.
        var open = shown.GetVisualDescendants().OfType<ToggleButton>().Single(b => b.Name == "PART_toggle");
        Assert.True(open.IsVisible);
    }
}
