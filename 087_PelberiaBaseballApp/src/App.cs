/*
 * Starts the Avalonia desktop application and wires up its shared services. The constructor first
 * points the static shared resource managers at the baseball resource sets. Initialize then sets
 * the process culture and registers the HTTP client, the main window's view cache and the data
 * panel report view models with their views in the LightInject container. Only after that does it
 * load the markup. Once the framework is ready, a desktop lifetime gets a main window whose router
 * uses the cached provider, and that window's scaling is recorded. The container, reached through
 * AppContainer.Current, is disposed when the application exits.
 */
#pragma warning disable 1591
namespace Pelberia.Baseball.App;

using System.Globalization;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using LightInject;
using ReactiveUI;
using Splat;
using Pelberia.Baseball.App.Extensions;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Core;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.Scouting;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.Base;
using Pelberia.Baseball.Security;
using Pelberia.Baseball.Video.EditorApp;
using Pelberia.Client;
using Pelberia.Client.Web;
using Pelberia.Client.Web.Transport;
using Pelberia.Common.Security;
using Pelberia.Common.Services;
using Pelberia.Common.ViewModels;
using Pelberia.Controls;
using Pelberia.Controls.Wrappers;
using Pelberia.Infrastructure.Logger.Serilog;

public partial class App : Application
{
    /// <summary>
    /// Holds the main window's scaling as read right after the window is created in
    /// OnFrameworkInitializationCompleted. It stays 1.0 when the lifetime is not a classic desktop
    /// one.
    /// </summary>
    public double InitialScaling { get; private set; } = 1.0;

    /// <summary>
    /// The shared resource managers are assigned here, before Initialize runs, so they are set by
    /// the time the markup and the first views load.
    /// </summary>
    public App()
    {
        RegisterSharedResources();
    }

    /// <summary>
    /// Dev tools are attached only when the configuration forces it. The configuration provider is
    /// read from Splat's locator rather than the LightInject container, so it must be registered
    /// there.
    /// </summary>
    public static void AttachDevTools(Window window)
    {
        if (Locator.Current.GetService<IConfigurationProvider>()!.ForceAttachDevTools)
        {
            window.AttachDevTools();
        }
    }

    /// <summary>
    /// Disposing the container at exit lets it release the instances it owns, such as the
    /// per-container view cache provider.
    /// </summary>
    private static void OnExit()
    {
        Container.Dispose();
    }

    private static void InitLocalization()
    {
        // The culture name comes from configuration. A name that .NET does not recognise makes the
        // CultureInfo constructor throw, so startup stops here.
        var configurationProvider = (AppContainer.Current.GetInstance<IConfigurationProvider>());
        // Example: with a default culture of "de-DE", text and dates follow German rules, but 1.5
        // still formats as "1.5" rather than "1,5", because the number format is taken from en-US
        // with user overrides turned off.
        var culture = new CultureInfo(configurationProvider.DefaultCultureName)
        {
            // Workaround for Avalonia Xaml BUG - uses Invariant Culture number formatting for Binding
            NumberFormat = new CultureInfo("en-US", useUserOverride: false).NumberFormat
        };
        
        // Setting both the current and the default thread cultures makes the UI thread and any
        // thread that has not set its own culture format the same way.
        CultureInfo.CurrentCulture = culture;
        CultureInfo.CurrentUICulture = culture;
        CultureInfo.DefaultThreadCurrentCulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
    }

    /// <summary>
    /// These are static assignments, so a second App instance would reassign the same resource
    /// managers.
    /// </summary>
    private static void RegisterSharedResources()
    {
        SharedResourcesManager.Master = Pelberia.Baseball.Resources.Core.Master.ResourceManager;
        SharedResourcesManager.Symbols = Pelberia.Baseball.Resources.Model.Common.ResourceManager;
        SharedResourcesManager.VideoAngles = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter.ResourceManager;
        SharedResourcesManager.FieldPosition = Pelberia.Baseball.Resources.Model.FieldPosition.ResourceManager;
        SharedResourcesManager.FieldPositionAbbr = Pelberia.Baseball.Resources.Model.FieldPositionAbbr.ResourceManager;
        SharedResourcesManager.BaseRunningTypeAbbr = Pelberia.Baseball.Resources.Model.BaseRunningTypeAbbr.ResourceManager;
        SharedResourcesManager.HandAbbr = Pelberia.Baseball.Resources.Model.HandAbbr.ResourceManager;
    }

    public override void Initialize()
    {
        base.Initialize();

        // Culture and container registrations happen before the markup loads, so anything
        // formatted or resolved during loading sees them.
        InitializeInternal();
        AvaloniaXamlLoader.Load(this);

        // The application name comes from AppVersion rather than from the markup.
        Name = AppVersion.Current.ApplicationName;
        // The exit handler is hooked through the extension so that the container is disposed when
        // the application shuts down.
        this.OnExit((_, _) => OnExit());
    }

    /// <summary>
    /// Readies what the markup and the first views rely on: the culture, the HTTP client over the
    /// in-memory cache handler, the main window's view cache, and the data panel's report view
    /// models with their views, and the field zone charts' calculator.
    /// </summary>
    private static void InitializeInternal()
    {
        InitLocalization();
        Container.Register<HttpClient>(GetHttpClient);
        Container.Register<MainWindowViewCacheProvider>(new PerContainerLifetime());
        RegisterReportsViewModels();
        // The field zone charts find the zone of a click through the calculator.
        Pelberia.Baseball.Controls.HeatMap.Zones.FieldZonesControl.Initialize(new Lazy<Pelberia.Baseball.Model.IFieldZoneCalculator>(() => new Pelberia.Baseball.Controls.HeatMap.Zones.FieldZoneCalculator()));
    }

    public override void OnFrameworkInitializationCompleted()
    {
        // Only the classic desktop lifetime gets a main window. Under any other lifetime no window
        // is created and InitialScaling keeps its default.
        if (this.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            var mainWindow = new MainWindow();
            // The main window's router keeps its views through the window's own cache provider.
            mainWindow.router.CacheProvider = GetInstance<MainWindowViewCacheProvider>();
            desktop.MainWindow = mainWindow;

            // The scaling is read right after the window is assigned as the main window, so it
            // reflects that moment rather than any later change.
            InitialScaling = desktop.MainWindow.DesktopScaling;
        }

        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>
    /// The container is read on every access, so it always refers to whatever AppContainer.Current
    /// holds at that moment.
    /// </summary>
    static ServiceContainer Container => AppContainer.Current.Container;

    /// <summary>
    /// Gives code without a container reference access to the registrations made in
    /// InitializeInternal and elsewhere. A type that LightInject cannot resolve makes this call
    /// fail.
    /// </summary>
    public static TService GetInstance<TService>()
    {
        return Container.GetInstance<TService>();
    }

    /// <summary>
    /// Factory for the HttpClient registration. Each resolution builds a new client whose handler
    /// is the InMemoryCacheHandler resolved from the same container, so every request from that
    /// client passes through that handler.
    /// </summary>
    static HttpClient GetHttpClient(IServiceFactory serviceFactory)
    {
        return new HttpClient(serviceFactory.GetInstance<InMemoryCacheHandler>());
    }

    static void RegisterReportsViewModels()
    {
        // These are registered without a lifetime, so LightInject creates a new instance on each
        // resolution.
        Container.Register<EmptyReportViewModel>();
        Container.Register<CountReportViewModel>();
        Container.Register<PlateAppearanceReportViewModel>();
        Container.Register<AveragesReportViewModel>();
        Container.Register<PickoffAttemptReportViewModel>();

        Container.Register<PitchReportViewModel>();
        Container.Register<HittingApproachReportViewModel>();
        Container.Register<PlateDisciplineReportViewModel>();
        Container.Register<BallInPlayReportViewModel>();
        Container.Register<FieldingReportViewModel>();
        Container.Register<ThrowingReportViewModel>();
        Container.Register<BaserunningReportViewModel>();
        Container.Register<BuntAttemptsReportViewModel>();
        Container.Register<BasicStatsReportViewModel>();
        Container.Register<PitchSummaryReportViewModel>();

        // Each report view model is then linked to its main data panel view.
        Container.RegisterViewFor<EmptyReportViewModel, DataPanel.EmptyReportView>();
        Container.RegisterViewFor<CountReportViewModel, DataPanel.CountReportView>();
        Container.RegisterViewFor<PlateAppearanceReportViewModel, DataPanel.PlateAppearanceReportView>();
        Container.RegisterViewFor<AveragesReportViewModel, DataPanel.AveragesReportView>();
        Container.RegisterViewFor<PickoffAttemptReportViewModel, DataPanel.PickoffAttemptReportView>();


        Container.RegisterViewFor<PitchReportViewModel, DataPanel.PitchReportView>();
        Container.RegisterViewFor<HittingApproachReportViewModel, DataPanel.HittingApproachReportView>();
        Container.RegisterViewFor<PlateDisciplineReportViewModel, DataPanel.PlateDisciplineReportView>();
        Container.RegisterViewFor<BallInPlayReportViewModel, DataPanel.BallInPlayReportView>();
        Container.RegisterViewFor<FieldingReportViewModel, DataPanel.FieldingReportView>();
        Container.RegisterViewFor<ThrowingReportViewModel, DataPanel.ThrowingReportView>();
        Container.RegisterViewFor<BaserunningReportViewModel, DataPanel.BaserunningReportView>();
        Container.RegisterViewFor<BuntAttemptsReportViewModel, DataPanel.BuntAttemptsReportView>();
        Container.RegisterViewFor<BasicStatsReportViewModel, DataPanel.BasicStatsReportView>();
        Container.RegisterViewFor<PitchSummaryReportViewModel, DataPanel.PitchSummaryReportView>();

        // Views for the sections inside a report are linked to the same view model as the report
        // itself. For example, the fielding report gets eight views split by batted-ball type, and
        // the pitching report gets eight split by pitch outcome.
        Container.RegisterViewFor<BasicStatsReportViewModel, DataPanel.BasicStats.BSChildPitches>();
        Container.RegisterViewFor<BasicStatsReportViewModel, DataPanel.BasicStats.BSChildBipResult>();
        Container.RegisterViewFor<BasicStatsReportViewModel, DataPanel.BasicStats.BSChildPitchType>();
        Container.RegisterViewFor<BasicStatsReportViewModel, DataPanel.BasicStats.BSChildBuntBipType>();
        Container.RegisterViewFor<BasicStatsReportViewModel, DataPanel.BasicStats.BSChildNonBipResult>();
        Container.RegisterViewFor<BasicStatsReportViewModel, DataPanel.BasicStats.BSChildPitchResult>();
        Container.RegisterViewFor<BasicStatsReportViewModel, DataPanel.BasicStats.BSChildPitchType>();
        Container.RegisterViewFor<PitchSummaryReportViewModel, DataPanel.PitchSummary.GroupedCountsOverallView>();
        Container.RegisterViewFor<PitchSummaryReportViewModel, DataPanel.PitchSummary.AllCountsOverallView>();
        Container.RegisterViewFor<ThrowingReportViewModel, DataPanel.Throwing.ThrowingOverallView>();
        Container.RegisterViewFor<ThrowingReportViewModel, DataPanel.Throwing.ThrowingBipSafeView>();
        Container.RegisterViewFor<ThrowingReportViewModel, DataPanel.Throwing.ThrowingBipOutView>();
        Container.RegisterViewFor<ThrowingReportViewModel, DataPanel.Throwing.ThrowingBipThrowingErrorView>();
        Container.RegisterViewFor<FieldingReportViewModel, DataPanel.Fielding.FieldingFlareView>();
        Container.RegisterViewFor<FieldingReportViewModel, DataPanel.Fielding.FieldingFlyBallView>();
        Container.RegisterViewFor<FieldingReportViewModel, DataPanel.Fielding.FieldingGroundBallView>();
        Container.RegisterViewFor<FieldingReportViewModel, DataPanel.Fielding.FieldingLineDriveView>();
        Container.RegisterViewFor<FieldingReportViewModel, DataPanel.Fielding.FieldingOverallView>();
        Container.RegisterViewFor<FieldingReportViewModel, DataPanel.Fielding.FieldingPopupView>();
        Container.RegisterViewFor<FieldingReportViewModel, DataPanel.Fielding.FieldingBuntView>();
        Container.RegisterViewFor<FieldingReportViewModel, DataPanel.Fielding.FieldingOtherView>();

        Container.RegisterViewFor<PitchReportViewModel, DataPanel.Pitching.PitchingOverallView>();
        Container.RegisterViewFor<PitchReportViewModel, DataPanel.Pitching.PitchingTakeView>();
        Container.RegisterViewFor<PitchReportViewModel, DataPanel.Pitching.PitchingSwingView>();
        Container.RegisterViewFor<PitchReportViewModel, DataPanel.Pitching.PitchingContactView>();
        Container.RegisterViewFor<PitchReportViewModel, DataPanel.Pitching.PitchingGroundBallView>();
        Container.RegisterViewFor<PitchReportViewModel, DataPanel.Pitching.PitchingLineDriveAndFlyBallView>();
        Container.RegisterViewFor<PitchReportViewModel, DataPanel.Pitching.PitchingFlareAndPopupView>();
        Container.RegisterViewFor<PitchReportViewModel, DataPanel.Pitching.PitchingBuntAndOtherView>();

        // The hitting section views are linked to HittingApproachReportLineViewModel rather than
        // to HittingApproachReportViewModel.
        Container.RegisterViewFor<HittingApproachReportLineViewModel, DataPanel.Hitting.HittingOverallView>();
        Container.RegisterViewFor<HittingApproachReportLineViewModel, DataPanel.Hitting.HittingGroundBallView>();
        Container.RegisterViewFor<HittingApproachReportLineViewModel, DataPanel.Hitting.HittingLineDriveView>();
        Container.RegisterViewFor<HittingApproachReportLineViewModel, DataPanel.Hitting.HittingFlyBallView>();
        Container.RegisterViewFor<HittingApproachReportLineViewModel, DataPanel.Hitting.HittingFlareView>();
        Container.RegisterViewFor<HittingApproachReportLineViewModel, DataPanel.Hitting.HittingPopupView>();
        Container.RegisterViewFor<HittingApproachReportLineViewModel, DataPanel.Hitting.HittingBuntView>();
        Container.RegisterViewFor<HittingApproachReportLineViewModel, DataPanel.Hitting.HittingOtherView>();
    }
}
#pragma warning restore 1591
