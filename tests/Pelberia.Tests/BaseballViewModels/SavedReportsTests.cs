using System.Reactive.Linq;
using System.Reflection;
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
    static readonly User Coach = new(new EntityId("u1"), "coach", new EntityId("t1"));

    // The signed-in coach.
    public class SignedIn : DispatchProxy
    {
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
        public Task<IEnumerable<Report>> LoadReportsAsync(bool isInBackground = false, bool updateBadgeReportsCount = false, CancellationToken cancellationToken = default) =>
            Task.FromResult<IEnumerable<Report>>(reports);
    }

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

        vm.OnNavigateFrom(null!);

        Assert.Equal(["Walsh zone"], vm.OrderedReports.Select(r => r.Model.Name));
        vm.IsMyReportTab = false;
        Assert.Equal(["Lefties"], vm.OrderedReports.Select(r => r.Model.Name));

        vm.IsMyReportTab = true;
        vm.OrderedReports.Single().IsSelected = true;
        vm.OpenCommand.Execute(null);

        Assert.True(state.IsMGLoadReportPending);
        Assert.Equal("r1", Assert.Single(state.LoadReports.GetCurrentOrDefault()).Id);
    }
}
