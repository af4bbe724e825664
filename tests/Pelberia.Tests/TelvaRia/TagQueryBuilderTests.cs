/*
 * Tests the tag query builder through its real Avalonia view, run headless. In the first class the
 * view model is built from hand-made parts that share one message bus, and a DispatchProxy answers
 * every service call they make. The builder is then shown in a Fluent-themed window, its buttons
 * are clicked and its expression tree is read back. Every UI step is followed by RunJobs so that
 * queued bindings and layout finish before the checks. The second class opens the builder through
 * the program's own registrations and a report row's edit. It swaps the global Splat locator and
 * Rx exception handler and restores both afterwards.
 */
using System.Reflection;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI;
using Splat;
using TelvaRia.App;
using TelvaRia.App.Views.TagQueryBuilder;
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.Modals;
using TelvaRia.Core.Services.Reporting;
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.Services.Tags;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Core.ViewModels.ReportGrid.Tags;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;
using TelvaRia.Core.ViewModels.Tags.ExpressionBuilder;
using TelvaRia.Core.ViewModels.Tags.Spread;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Spread;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Games;
using TelvaRia.Model.Services;
using EntityId = Pelberia.Baseball.Model.EntityId;
using IAuthenticationService = TelvaRia.Model.Services.IAuthenticationService;

namespace Pelberia.Tests.TelvaRia;

// The tag query builder as the program opens it: its view over its view model, the tags to pick
// (here the spread tag, and the customer's tags from the cache) beside the expression they build.
public class TagQueryBuilderTests
{
    // The signed-in user, the customer's tags in the cache and the scopes (all granted); every
    // other member answers its default.
    public class Services : DispatchProxy
    {
        /// <summary>
        /// This is static because DispatchProxy builds its proxies without constructor arguments,
        /// so every proxy reads this one field. A test sets it before Open, and it stays set for
        /// any later test in the class.
        /// </summary>
        public static IReadOnlyCollection<CustomerTag> Tags = Array.Empty<CustomerTag>();

        /// <summary>
        /// The checks run in order. CurrentUser is matched by name first, the customer-tag task
        /// answers Tags, and a plain Task completes at once. A bool answers true, which grants
        /// every scope check. Any other value type gets its default, for example 0 for an int, and
        /// void or reference returns get null.
        /// </summary>
        protected override object? Invoke(MethodInfo? method, object?[]? args) =>
            method!.Name == "get_CurrentUser" ? new User(new EntityId("u1"), "coach", new EntityId("t1"))
            : method.ReturnType == typeof(Task<IReadOnlyCollection<CustomerTag>>) ? Task.FromResult(Tags)
            : method.ReturnType == typeof(Task) ? Task.CompletedTask
            : method.ReturnType == typeof(bool) ? true
            : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
    }

    /// <summary>
    /// Each call makes a new proxy, but all of them share the static Tags.
    /// </summary>
    static T Make<T>() where T : class => DispatchProxy.Create<T, Services>();

    /// <summary>
    /// Gives the Pelberia tags selection exactly the tag view models passed in, and no filter view
    /// models.
    /// </summary>
    private sealed class Tags(IEnumerable<ITagsViewModel<IDataFilter>> tags) : IFilteringItemsFactory
    {
        public IReadOnlyCollection<IFilterViewModel<IDataFilter>> CreateFilterViewModels() => Array.Empty<IFilterViewModel<IDataFilter>>();
        /// <summary>
        /// Copies the given tags into a new array on each call.
        /// </summary>
        public IReadOnlyCollection<ITagsViewModel<IDataFilter>> CreateTagViewModels() => tags.ToArray();
    }

    // The builder's parts, made as the program's registrations make them.
    private sealed class Parts(MessageBus bus) : ITagsViewModelFactory
    {
        /// <summary>
        /// Both providers publish on the bus passed to the constructor. The expression builder, the
        /// spread tag and the customer tags therefore see the same tag and navigation messages, and
        /// a test can catch saved tags by subscribing to TagsState.
        /// </summary>
        public readonly MessageBusTagsStateProvider TagsState = new(bus);
        public readonly AppNavigationStateProvider Navigation = new(bus);

        /// <summary>
        /// Builds a new spread view model on each call; its filter comes from the one-entry
        /// resolver below.
        /// </summary>
        public SpreadTagViewModel Spread() =>
            new(new DataFiltersFactory(Filters()), TagsState, Make<IFilterFacetsServiceFactory>());

        /// <summary>
        /// Only SpreadFilter is registered, so DataFiltersFactory can make this one filter, and
        /// each resolve makes a new one.
        /// </summary>
        private static IReadonlyDependencyResolver Filters()
        {
            var filters = new ModernDependencyResolver();
            filters.Register(() => new SpreadFilter(), typeof(SpreadFilter));
            return filters;
        }

        /// <summary>
        /// Builds a new expression builder on each call. It is wired to the same TagsState and
        /// Navigation as the tag views, so added tags reach it.
        /// </summary>
        public ExpressionBuilderViewModel GetExpressionBuilderViewModel() =>
            new(TagsState, Navigation, new ReportExpressionConverter(), new ExpressionViewModelConverterFactory(TagsState),
                new ExpressionViewModelBuilderFactory());

        public PelberiaTagsSelectionViewModel GetPelberiaTagsSelectionViewModel() => new(Navigation, new Tags(new[] { Spread() }));

        /// <summary>
        /// The customer tags read their cache through a proxy whose task-returning call answers
        /// Services.Tags. CacheSyncToken is passed through from the builder's request.
        /// </summary>
        public ICustomerTagsSelectionViewModel GetCustomerTagsSelectionViewModel(Type cacheSyncToken) =>
            new CustomerTagsSelectionViewModel(new MessageBusTagReportsStateProvider(bus), Make<IAuthenticationService>(), Make<ITagsCache>(),
                TagsState, new CustomerTagViewModelVisitorFactory(Make<ICustomerTagFilteringService>()), Make<Pelberia.Common.IMessageBoxService>(),
                Make<IScopeService>()) { CacheSyncToken = cacheSyncToken };

        /// <summary>
        /// These tests reach only the spread and customer tags, so any other tag view the builder
        /// asks for throws and fails the test.
        /// </summary>
        public ITagsViewModel<IDataFilter> GetOffensiveLineupTagViewModel() => throw new NotSupportedException();
        public ITagsViewModel<IDataFilter> GetDefensiveLineupTagViewModel() => throw new NotSupportedException();
        public ITagsViewModel<IDataFilter> GetBallHandlersTagViewModel() => throw new NotSupportedException();
        public ITagsViewModel<IDataFilter> GetShotResultsTagViewModel() => throw new NotSupportedException();
        public ITagsViewModel<IDataFilter> GetShotDistancesTagViewModel() => throw new NotSupportedException();
        public ITagsViewModel<IDataFilter> GetShotTypesTagViewModel() => throw new NotSupportedException();
        public ITagsViewModel<IDataFilter> GetOutOfBoundsTagViewModel() => throw new NotSupportedException();
        public ITagsViewModel<IDataFilter> GetGamesTagViewModel() => throw new NotSupportedException();
        public ITagsViewModel<IDataFilter> GetPrimaryDefendersTagViewModel() => throw new NotSupportedException();
        public ITagsViewModel<IDataFilter> GetPlayTypesSelectionTagViewModel() => throw new NotSupportedException();
        public ITagsViewModel<IDataFilter> GetSpreadTagViewModel() => throw new NotSupportedException();
        public ITagsViewModel<IDataFilter> GetPeriodTimeTagViewModel() => throw new NotSupportedException();
        public ITagsViewModel<IDataFilter> GetDefenseHalfCourtSelectionTagViewModel() => throw new NotSupportedException();
    }

    /// <summary>
    /// The tag's id joins its text and possession, so Tag("Zone", 2) has the id "Zone2"; the text
    /// is what the customer-tag test looks up.
    /// </summary>
    private static CustomerTag Tag(string text, uint possession) =>
        new(new EntityId(text + possession), text, possession, "s1", "l1", "t1", "t2", new EntityId("g1"), default, null!, default);

    /// <summary>
    /// OnNavigatedTo is awaited before the view gets its DataContext, so the view binds to parts
    /// that are already loaded. Showing the window under the Fluent theme applies the control
    /// templates, and only then does a visual tree exist to query.
    /// </summary>
    private static async Task<(TagQueryBuilderView, TagQueryBuilderViewModel, Parts)> Open(UserSettings settings)
    {
        // A new bus on each call keeps one test's messages away from another's.
        var parts = new Parts(new MessageBus());
        var builder = new TagQueryBuilderViewModel(parts, parts.Navigation, settings);
        await builder.OnNavigatedTo(new TagContextPayload(null!, null!));
        var view = new TagQueryBuilderView { DataContext = builder };
        new Window { Styles = { new FluentTheme() }, Content = view, Width = 1200, Height = 800 }.Show();
        // Flushes queued layout and binding work so the visual tree is complete before the caller
        // searches it.
        Dispatcher.UIThread.RunJobs();
        return (view, builder, parts);
    }

    /// <summary>
    /// Takes the first visible TextBlock of each tree item in visual order, so the texts come out
    /// as shown: the added term, then the "Add New" row. Single fails if there is no expression
    /// view or more than one.
    /// </summary>
    private static IEnumerable<string?> ExpressionTexts(TagQueryBuilderView view) =>
        view.GetVisualDescendants().OfType<ExpressionBuilderView>().Single()
            .GetVisualDescendants().OfType<TreeViewItem>()
            .Select(item => item.GetVisualDescendants().OfType<TextBlock>().First(t => t.IsEffectivelyVisible).Text);

    private static void Click(Button button)
    {
        // Execute is called directly, which bypasses the button, so this assertion is what makes a
        // button disabled by its command fail the test instead of running anyway.
        Assert.True(button.IsEffectivelyEnabled);
        button.Command!.Execute(button.CommandParameter);
        Dispatcher.UIThread.RunJobs();
    }

    // A spread range set and ticked in its tag view and added shows in the expression, which is
    // then saved as a tag named after it.
    [AvaloniaFact]
    public async Task A_spread_picked_in_its_tag_view_goes_into_the_expression_and_is_saved_as_a_tag()
    {
        var (view, _, parts) = await Open(new UserSettings());
        var saved = new List<TagPlaceholder>();
        // Subscribes before any click so the message sent by Save is captured.
        parts.TagsState.AddTag.AsObservable(this, false).Subscribe(saved.Add);

        var spread = view.GetVisualDescendants().OfType<SpreadTagView>().Single();
        // Sets the first NumericUpDown to -10 and leaves the upper bound at 80, which yields the
        // text "(-10 to 80)".
        spread.GetVisualDescendants().OfType<NumericUpDown>().First().Value = -10;
        // The checkbox and the Add button below are found by their content text, not by their
        // position.
        spread.GetVisualDescendants().OfType<CheckBox>().Single(c => c.Content as string == "Spread").IsChecked = true;
        Click(spread.GetVisualDescendants().OfType<Button>().Single(b => b.Content as string == "Add"));

        // The expression tree lists the new term, then its "Add New" row.
        Assert.Equal(new[] { "(-10 to 80)", "Add New" }, ExpressionTexts(view));

        Click(view.GetVisualDescendants().OfType<Button>().Single(b => b.Content as string == "Save"));

        // Assert.Single fails if Save published no tag or more than one.
        var tag = Assert.Single(saved);
        Assert.Equal("(-10 to 80)", tag.Name);
        Assert.NotNull(tag.ReportExpression);
    }

    // The customer's tags open on the tab last chosen; the tag picked in their tree goes into the
    // expression.
    [AvaloniaFact]
    public async Task A_customer_tag_picked_in_the_tree_goes_into_the_expression()
    {
        // Set before Open, because the cache is read while the builder opens.
        Services.Tags = new[] { Tag("Press", 1), Tag("Zone", 2) };
        // The saved TagGroupViewType opens the customer-tags tab, and the last assertion checks
        // that the builder keeps it.
        var (view, builder, _) = await Open(new UserSettings { TagGroupViewType = TagGroupViewType.CustomerTags });

        var customerTags = view.GetVisualDescendants().OfType<CustomerTagsSelectionView>().Single();
        var tree = customerTags.GetVisualDescendants().OfType<TreeView>().Single();
        // Picks the tag by its model's text, so the order of the tree doesn't matter.
        tree.SelectedItem = tree.Items.OfType<ICustomerTagViewModel>().Single(t => t.Model.Text == "Zone");
        Click(customerTags.GetVisualDescendants().OfType<Button>().Single(b => b.Content as string == "Add"));

        Assert.Equal(new[] { "Zone", "Add New" }, ExpressionTexts(view));
        Assert.Equal(TagGroupViewType.CustomerTags, builder.CurrentViewType);
    }
}

/// <summary>
/// Tests in this collection don't run alongside other tests, because the opening test replaces
/// process-wide state.
/// </summary>
[CollectionDefinition(nameof(TelvaRiaStart), DisableParallelization = true)]
public class TelvaRiaStart;

// The builder opens as the program opens it: the program's registrations, and a report row's edit
// sending the main view model there.
[Collection(nameof(TelvaRiaStart))]
public class TagQueryBuilderOpeningTests
{
    // A report row standing for the given tag.
    public class Row : DispatchProxy
    {
        /// <summary>
        /// Static for the same reason as Services.Tags. The test sets it before it creates the
        /// row's proxy.
        /// </summary>
        public static TagPlaceholder Tag = null!;

        /// <summary>
        /// Only Expression returns the tag; value types get their defaults and everything else gets
        /// null.
        /// </summary>
        protected override object? Invoke(MethodInfo? method, object?[]? args) =>
            method!.Name == "get_Expression" ? Tag
            : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
    }

    // Editing a report row navigates to the builder, shown by its view, on the row's tag: its name
    // and its expression.
    [AvaloniaFact]
    public void Editing_a_report_row_opens_the_builder_on_the_rows_tag()
    {
        // Both globals are saved here so the finally block can put them back after the program's
        // setup replaces them.
        var locator = Locator.GetLocator();
        var handler = RxApp.DefaultExceptionHandler;
        try
        {
            // As the program's handler does, errors of the parts that need a signed-in user (the
            // customer's tags) are taken and kept from ending the pipelines.
            RxApp.DefaultExceptionHandler = System.Reactive.Observer.Create<Exception>(_ => { });
            // Runs the program's own platform, service and app registrations, so the builder is
            // made exactly as it is when the program runs.
            Avalonia.AppBuilder.Configure<App>().RegisterAppPlatformServices().RegisterAppServices().InitBasketballApp();
            var main = AppContainer.Current.GetInstance<MainViewModel>();
            // The team chosen, the reports' filter is published; then the row's edit is asked for.
            AppContainer.Current.GetInstance<IAppliedFilterStateProvider>().ApplyTeamFilter.Send(
                new TeamFilterArgs(new TeamFilter(), null!, null!, null!, null!, null!, false));
            AppContainer.Current.GetInstance<ITagReportsStateProvider>().CompositeFilter.Send(new CompositeDataFilter(new List<IDataFilter>()));
            var spread = new SpreadFilter();
            spread.SingleFacet.IsSelected = true;
            Row.Tag = new TagPlaceholder { Name = "Close games", ReportExpression = new ConstantExpression(spread) };
            var edit = new ReportRowEditViewModel(AppContainer.Current.GetInstance<IAppNavigationStateProvider>(),
                AppContainer.Current.GetInstance<ITagsStateProvider>(), AppContainer.Current.GetInstance<IAppModalsService>());
            // Hands the edit view model the proxy row, whose Expression is Row.Tag.
            edit.OnNavigatedTo(new ReportRowArgs(DispatchProxy.Create<IReportRow, Row>(), false));

            edit.EditRowCommand.Execute(null);
            // Lets the navigation that the command queued finish before the router is read.
            Dispatcher.UIThread.RunJobs();

            var builder = Assert.IsType<TagQueryBuilderViewModel>(main.Router.GetCurrentViewModel());
            Assert.IsType<TagQueryBuilderView>(ViewLocator.Current.ResolveView(builder));
            Assert.Equal(ViewMode.Edit, builder.ViewMode);
            Assert.Equal("Close games", builder.ExpressionBuilder.Name);
            // The new SpreadFilter has only its facet selected and its range left as made, so it
            // shows as "(-80 to 80)", followed by the "Add New" row.
            Assert.Equal(new[] { "(-80 to 80)", "Add New" }, builder.ExpressionBuilder.Expressions.Select(e => e.Name));
        }
        finally
        {
            // Runs even when an assertion fails, so later tests see the original handler and
            // locator.
            RxApp.DefaultExceptionHandler = handler;
            Locator.SetLocator(locator);
        }
    }
}
