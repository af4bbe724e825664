/*
 * Tests the saved reports page and the share dialog against proxies and small in-memory services:
 * a signed-in coach, a report service that holds fixed reports, and a reports data service that
 * records what it is asked to update. The page is filled by calling OnNavigateFrom, then filtered
 * by its tab flag and opened through the saved report state. The view tests load the app's theme
 * in a headless window and run queued dispatcher jobs before reading the visual tree. The share
 * test polls briefly for the asynchronous commands to finish before checking what was stored.
 */
using System.Reactive.Linq;
using System.Reflection;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Pelberia.Baseball.Controls;
using Pelberia.Baseball.Core.Services.Telemetry;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.ReportNotificationService;
using Pelberia.Baseball.Core.ViewModels.Persistence;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Common;
using Pelberia.Common.Services;
using ReactiveUI;
using Empty = Pelberia.Tests.BaseballApp.ApplicationControllerTests.NoOffline;

namespace Pelberia.Tests.BaseballViewModels;

public class SavedReportsTests
{
    /// <summary>
    /// The coach's id, u1, is the owner id of his own reports in these tests. The assistant has the
    /// same team id.
    /// </summary>
    static readonly User Coach = new(new EntityId("u1"), "coach", new EntityId("t1"));

    // The signed-in coach.
    public class SignedIn : DispatchProxy
    {
        /// <summary>
        /// Changed never fires and Current is always the coach's state. Every other member returns
        /// null.
        /// </summary>
        protected override object? Invoke(MethodInfo? method, object?[]? args) => method!.Name switch
        {
            "get_Changed" => Observable.Never<ApplicationStateChange>(),
            "get_Current" => new ApplicationState(Coach),
            _ => null,
        };
    }

    // The servers' saved reports: the coach's own and one another user shared with him.
    sealed class Stored(params Report[] reports) : IReportNotificationService
    {
        public IObservable<int> NewReportsCountObservable => Observable.Never<int>();
        public IObservable<string[]> KnownReportIdsObservable => Observable.Return(Array.Empty<string>());
        public void UpdateKnownReport(string reportId) { }
        /// <summary>
        /// The arguments are ignored; every call returns the same fixed reports.
        /// </summary>
        public Task<IEnumerable<Report>> LoadReportsAsync(bool isInBackground = false, bool updateBadgeReportsCount = false, CancellationToken cancellationToken = default) =>
            Task.FromResult<IEnumerable<Report>>(reports);
    }

    /// <summary>
    /// Each saved report is a multi-game report last updated now and owned by the given user id.
    /// </summary>
    static Report Saved(string id, string name, string owner) =>
        new() { Id = id, Name = name, User = new UserReference { Id = owner }, DataFilterMode = DataFilterMode.MultiGame, LastUpdateTime = DateTime.UtcNow };

    // The page lists the coach's own reports on "my reports" and the shared one on the other tab; a
    // ticked report opens again in the multi-game screen, which takes it in when it is shown.
    [Fact]
    public void My_reports_list_the_users_reports_and_a_ticked_one_opens_again()
    {
        var state = new MessageBusSavedReportStateProvider(new MessageBus());
        var vm = new SavedReportsViewModel(state, new Stored(Saved("r1", "Walsh zone", "u1"), Saved("r2", "Lefties", "u2")),
            DispatchProxy.Create<IDataService, Empty>(), DispatchProxy.Create<INotificationService, Empty>(), DispatchProxy.Create<IApplicationStateProvider, SignedIn>());

        // It is called with null and fills the page with the service's reports.
        vm.OnNavigateFrom(null!);

        // Only r1 is owned by u1, the signed-in user.
        Assert.Equal(["Walsh zone"], vm.OrderedReports.Select(r => r.Model.Name));
        vm.IsMyReportTab = false;
        Assert.Equal(["Lefties"], vm.OrderedReports.Select(r => r.Model.Name));

        vm.IsMyReportTab = true;
        // Single holds because the coach's tab lists only r1.
        vm.OrderedReports.Single().IsSelected = true;
        vm.OpenCommand.Execute(null);

        // Opening sets the pending flag and publishes the ticked report on LoadReports.
        Assert.True(state.IsMGLoadReportPending);
        Assert.Equal("r1", Assert.Single(state.LoadReports.GetCurrentOrDefault()).Id);
    }

    // The saved reports list heads its name, source and date columns: their sort buttons (063's HeaderSortButton, in the
    // app's theme) show their Header.
    [AvaloniaFact]
    public void The_saved_reports_list_heads_its_name_source_and_date_columns()
    {
        var vm = new SavedReportsViewModel(new MessageBusSavedReportStateProvider(new MessageBus()), new Stored(Saved("r1", "Walsh zone", "u1")),
            DispatchProxy.Create<IDataService, Empty>(), DispatchProxy.Create<INotificationService, Empty>(), DispatchProxy.Create<IApplicationStateProvider, SignedIn>());
        vm.OnNavigateFrom(null!);
        var view = new Pelberia.Baseball.App.Persistence.SavedReportsDataGridView { DataContext = vm };
        var window = new Window { Width = 1200, Height = 600 };
        window.Styles.Add(new Avalonia.Themes.Fluent.FluentTheme());
        window.Styles.Add(new StyleInclude(new Uri("avares://Pelberia/")) { Source = new Uri("avares://Pelberia/087_PelberiaBaseballApp/src/Styles/DefaultTheme.axaml") });
        window.Content = view;
        window.Show();
        // One run of queued jobs lets the grid build its headers before they are read.
        Dispatcher.UIThread.RunJobs();

        // The header texts are collected from the text blocks inside every sort button. The window
        // is closed before the asserts, so it does not stay open if one of them fails.
        var headers = view.GetVisualDescendants().OfType<HeaderSortButton>().SelectMany(b => b.GetVisualDescendants().OfType<TextBlock>()).Select(t => t.Text).ToArray();
        window.Close();
        Assert.Contains("Name", headers);
        Assert.Contains("Source", headers);
        Assert.Contains("Modified On", headers);
    }

    // The servers' saved reports service: the reports whose permissions the share dialog stores.
    public class Updates : DispatchProxy
    {
        /// <summary>
        /// Reports are added in the order UpdateReports receives them.
        /// </summary>
        public readonly List<Report> Stored = [];
        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            if (method!.Name == "UpdateReports") Stored.AddRange((IEnumerable<Report>)args![0]!);
            // Calls that return Task complete at once; any other call gets null.
            return method.ReturnType == typeof(Task) ? Task.CompletedTask : null;
        }
    }

    // In the share dialog the Add User button (063's combo button in the app's theme) adds the user picked in the
    // drop-down to the report with its picked option, and Apply stores the report with a permission naming that user.
    [AvaloniaFact]
    public async Task The_add_user_button_shares_the_report_with_the_picked_user()
    {
        // The data service is created through the Updates proxy, so the test can cast it back
        // later and read the stored reports.
        var reports = DispatchProxy.Create<IReportsDataService, Updates>();
        // The data service fake returns the recording proxy as its Reports.
        var share = new ShareReportViewModel(DispatchProxy.Create<INotificationService, Empty>(), new MessageBusSavedReportStateProvider(new MessageBus()),
            Pelberia.Tests.Baseball.FakeOf.Create<IDataService>(("Reports", reports)), DispatchProxy.Create<IMultiGameStateProvider, Empty>(),
            DispatchProxy.Create<IMultiPracticeStateProvider, Empty>(), DispatchProxy.Create<IApplicationStateProvider, SignedIn>(), DispatchProxy.Create<ISingleGameTelemetry, Empty>());
        var assistant = new User(new EntityId("u2"), "assistant", new EntityId("t1"));
        var report = Saved("r1", "Walsh zone", "u1");
        // The report starts with no permissions, so after Apply its single permission must belong
        // to the assistant.
        report.Permissions = [];
        share.Model = new ShareReportModel { CurrentUser = Coach, SavedReports = [report], Users = [Coach, assistant] };
        // SelectedIndex 0 picks the option labelled Add User.
        var add = new ComboButton { Command = share.AddUserEmailCommand, ItemsSource = new[] { "Add User", "Add user to all reports" }, SelectedIndex = 0 };
        var window = new Window();
        // The app's theme is loaded so the ComboButton gets its template, which contains the
        // PART_Button searched for below.
        window.Styles.Add(new StyleInclude(new Uri("avares://Pelberia/")) { Source = new Uri("avares://Pelberia/087_PelberiaBaseballApp/src/Styles/DefaultTheme.axaml") });
        window.Content = add;
        window.Show();

        // Picking a user is what enables the add command; the IsEffectivelyEnabled assert checks
        // this.
        share.SelectedUser = assistant;
        Dispatcher.UIThread.RunJobs();
        window.UpdateLayout();
        var button = add.GetVisualDescendants().OfType<Button>().Single(b => b.Name == "PART_Button");
        Assert.True(button.IsEffectivelyEnabled);
        // The command runs directly with the button's parameter, without simulating a click.
        button.Command!.Execute(button.CommandParameter);
        // This polls up to 40 times, 25 ms apart (about one second), until the permission appears,
        // because the command finishes asynchronously.
        for (var i = 0; i < 40 && share.SelectedReport!.UserPermissions.Count == 0; i++) { Dispatcher.UIThread.RunJobs(); await Task.Delay(25); }
        share.ShareReportCommand.Execute(null);
        // The same bounded poll waits until UpdateReports has recorded a report.
        for (var i = 0; i < 40 && ((Updates)(object)reports).Stored.Count == 0; i++) { Dispatcher.UIThread.RunJobs(); await Task.Delay(25); }
        window.Close();

        // Exactly one report was stored, with exactly one permission, and it names u2.
        Assert.Equal("u2", Assert.Single(Assert.Single(((Updates)(object)reports).Stored).Permissions).UserId);
    }
}
