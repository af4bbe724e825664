using EntityId = Pelberia.Baseball.Model.EntityId;
using System.Reflection;
using TelvaRia.App;
using TelvaRia.Core.Services;
using TelvaRia.Data.Services;
using TelvaRia.Model;
using TelvaRia.Model.Constants;
using TelvaRia.Model.Games;
using TelvaRia.Model.Services;
using IAuthenticationService = TelvaRia.Model.Services.IAuthenticationService;

namespace Pelberia.Tests.TelvaRia;

public class StartRulesTests
{
    public class SignedIn : DispatchProxy
    {
        public User? User;
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) =>
            targetMethod!.Name == "get_CurrentUser" ? User : null;
    }

    // A feature opens only for a signed-in user who holds its scope.
    [Fact]
    public void FeaturesOpenWithTheirScopeOnly()
    {
        var auth = DispatchProxy.Create<IAuthenticationService, SignedIn>();
        var scopes = new ScopeService(auth);
        Assert.False(scopes.HasMGSCAccess());

        var user = new User(new EntityId("u1"), "coach", new EntityId("t1"));
        user.Scopes.Add(ScopesConstants.MultiGameShotChartAccess);
        ((SignedIn)(object)auth).User = user;

        Assert.True(scopes.HasMGSCAccess());
        Assert.True(scopes.HasAnyBasketballAccess());
        Assert.False(scopes.HasLineupAccess());
    }

    public class EventsServer : DispatchProxy
    {
        public List<uint[]> Requests = new();
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
        {
            var ids = ((IEnumerable<uint>)args![0]!).ToArray();
            Requests.Add(ids);
            return Task.FromResult(ids.Select(id => new PossessionEvent(new EntityId(id.ToString(), id), 0, null!,
                default, default, 0, 0, Array.Empty<int>(), default)));
        }
    }

    // The events cache asks the server only for the events it does not hold yet.
    [Fact]
    public async Task EventsCacheFetchesOnlyMissingEvents()
    {
        var provider = DispatchProxy.Create<IDataProvider, EventsServer>();
        var server = (EventsServer)(object)provider;
        var cache = new PossessionEventsCache(provider);

        await cache.GetEvents(new uint[] { 1, 2 });
        var events = await cache.GetEvents(new uint[] { 2, 3 });

        Assert.Equal(new uint[] { 2, 3 }, events.Select(e => e.Id.Iid));
        Assert.Equal(new uint[] { 3 }, server.Requests[1]);
    }

    // A logout is reported to those who started listening while the user was signed in.
    [Fact]
    public async Task LogoutIsReportedToListenersFromTheSignedInTime()
    {
        var auth = new AuthenticationService(SavedStatesTests.Make<Pelberia.Common.Security.IAuthenticationService>());
        auth.SetDataProvider(SavedStatesTests.Make<IDataProvider>((m, _) => m.Name == "GetUserAndSetToken" ? Task.FromResult(new User(new EntityId("u1"), "coach", new EntityId("t1"))) : null));
        await auth.Login(false);
        var logouts = 0;
        using var _ = auth.LoggedOut.Subscribe(_ => logouts++);

        await auth.Logout();

        Assert.Equal(1, logouts);
    }

    // The program's version is read from its build stamp.
    [Fact]
    public void VersionComesFromTheBuildStamp()
    {
        var version = AppVersion.Parse("64.2.0-build342-Production-Release-main-20200122165141");
        Assert.Equal(new Version(64, 2, 0, 342), version.AsVersion());
        Assert.Equal("Production", version.ReleaseType);
    }

    // A local build is stamped with a plain version (and its commit), not the build server's form.
    [Fact]
    public void VersionComesFromAPlainVersionStamp()
    {
        Assert.Equal(new Version(1, 2, 3, 0), AppVersion.Parse("1.2.3+4f2a9c1").AsVersion());
    }

    public interface INotRegistered;

    // The program's locator answers an optional lookup of a service nobody registered with
    // nothing, as Splat's locators do, instead of failing.
    [Fact]
    public void LookupOfAnUnregisteredServiceFindsNothing()
    {
        var resolver = new LightInjectDependencyResolver(new Splat.ModernDependencyResolver(), new AppContainer());
        Assert.Null(resolver.GetService(typeof(INotRegistered)));
    }
}
