using Avalonia;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.NetCoreApp;
using Pelberia.Baseball.Security;
using Pelberia.Security.IdentityServer;
using LightInject;
using Splat;

namespace Pelberia.Tests.BaseballApp;

[CollectionDefinition(nameof(BaseballStart), DisableParallelization = true)]
public class BaseballStart : ICollectionFixture<BaseballProgram>;

// The program's start registers what its first screen needs: the login view model and the
// sign-in it calls, the offline authentication service over the identity server's login dialog.
[Collection(nameof(BaseballStart))]
public class StartTests(BaseballProgram program)
{
    [Fact]
    public void The_start_registers_the_login_screen_and_the_sign_in_it_calls()
    {
        var container = AppContainer.Current.Container;
        try
        {
            AppContainer.Current.Container = program.Container;

            var signIn = AppContainer.Current.Container.GetInstance<IBaseballAuthenticationService>("Real");
            Assert.IsType<OfflineBaseballAuthenticationService>(signIn);
            Assert.IsType<LoginViewModel>(AppContainer.Current.GetInstance<ILoginViewModel>());
            // The multi-game chart view gets its view model from the locator (let go here: without its
            // chart it would still hear the app's chart state in the tests that follow).
            using var chart = AppContainer.Current.GetInstance<Pelberia.Baseball.Core.ViewModels.MultiGame.MultiGameVisualizationViewModel>();
            Assert.NotNull(chart);
        }
        finally
        {
            AppContainer.Current.Container = container;
        }
    }

    // The start makes the container the locator: as with Splat's own, a service registered again
    // replaces the earlier one, and one registered under a contract is found by it.
    [Fact]
    public void The_locator_returns_the_latest_registration_and_keeps_its_contract()
    {
        var locator = (IMutableDependencyResolver)program.Locator;
        Zone first = new(), second = new(), named = new();

        locator.Register(() => first, typeof(Zone));
        locator.Register(() => second, typeof(Zone));
        locator.Register(() => named, typeof(Zone), "Named");

        Assert.Same(second, program.Locator.GetService(typeof(Zone)));
        Assert.Same(named, program.Locator.GetService(typeof(Zone), "Named"));
    }

    sealed class Zone;
}

// The data panel shows a report through its view, tabs and all (Fielding: Overall, Ground ball…), not one of the tabs,
// which name the report's view model too.
[Collection(nameof(BaseballStart))]
public class DataPanelReportViewTests(BaseballProgram program)
{
    [Fact]
    public void A_report_is_shown_by_its_own_view()
    {
        Type Shown<TViewModel>() where TViewModel : class => program.Container.AvailableServices
            .Single(s => s.ServiceType == typeof(ReactiveUI.IViewFor<TViewModel>) && s.ServiceName == "").ImplementingType!;

        Assert.Equal(typeof(Pelberia.Baseball.App.DataPanel.FieldingReportView), Shown<Pelberia.Baseball.Core.ViewModels.DataPanel.FieldingReportViewModel>());
        Assert.Equal(typeof(Pelberia.Baseball.App.DataPanel.BaserunningReportView), Shown<Pelberia.Baseball.Core.ViewModels.DataPanel.BaserunningReportViewModel>());
    }
}
