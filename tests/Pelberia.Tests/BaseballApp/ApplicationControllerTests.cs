/*
 * Tests the app's sign-in controller and the offline authentication service against DispatchProxy
 * fakes. The faked collaborators are the authentication service, the data provider, the offline
 * configuration and the local security store. Each proxy records the calls a test asserts on and
 * answers every other member with a default, through the shared Empty helper or an inline
 * equivalent. One test switches the app between online and offline by saving OfflineSessionState
 * files into the temp folder the configuration reports, polling the controller's state after each
 * save. The others call OfflineBaseballAuthenticationService.Login directly, with a user kept in
 * the local store or returned by the web.
 */
using System.Reflection;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Data.Offline;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Security;
using Pelberia.Common.Security;

namespace Pelberia.Tests.BaseballApp;

public class ApplicationControllerTests
{
    // The identity server answered without a user.
    public class Refused : DispatchProxy
    {
        /// <summary>
        /// Counts ClearRefreshToken calls; the refused sign-in is expected to make exactly one.
        /// </summary>
        public int RefreshTokenCleared;
        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            if (method!.Name == "ClearRefreshToken") RefreshTokenCleared++;
            // Login yields a null user that is not offline. The Error property's getter reports
            // AccessDenied, which the test expects on the thrown exception.
            return method.Name switch
            {
                "Login" => Task.FromResult<(User user, bool offline)>((null!, false)),
                "get_Error" => AuthenticationError.AccessDenied,
                _ => method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null,
            };
        }
    }

    /// <summary>
    /// Answers each member with its value type's default, or null otherwise.
    /// </summary>
    public class NoOffline : DispatchProxy
    {
        protected override object? Invoke(MethodInfo? method, object?[]? args) =>
            method!.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
    }

    // A refused sign-in forgets the stored refresh token and leaves the app signed out, with login open.
    [Fact]
    public async Task A_refused_sign_in_clears_the_refresh_token_and_stays_signed_out()
    {
        var auth = DispatchProxy.Create<IBaseballAuthenticationService, Refused>();
        var controller = new ApplicationController(new Lazy<IBaseballDataProvider>(() => null!), auth,
            DispatchProxy.Create<IOfflineConfiguration, NoOffline>());

        var error = await Assert.ThrowsAsync<LoginFailedException>(() => controller.Login(false, Task.FromResult));

        Assert.Equal(AuthenticationError.AccessDenied, error.Error);
        Assert.Equal(1, ((Refused)(object)auth).RefreshTokenCleared);
        Assert.Null(controller.State.Current.User);
        Assert.True(controller.IsLoginEnabled);
    }

    // The identity server signs in the analyst, then another account.
    public class Accounts : DispatchProxy
    {
        /// <summary>
        /// Two users on team t1: u1 "analyst" and u2 "coach".
        /// </summary>
        public readonly List<User> Users = [new(new("u1", 1), "analyst", new("t1", 1)), new(new("u2", 2), "coach", new("t1", 1))];
        public int Logins, Logouts;
        /// <summary>
        /// Math.Min(Logins++, 1) picks index 0 on the first login and 1 on every later one, so the
        /// first sign-in is the analyst and each later one is the coach. Logout counts the call and
        /// answers true.
        /// </summary>
        protected override object? Invoke(MethodInfo? method, object?[]? args) => method!.Name switch
        {
            "Login" => Task.FromResult<(User user, bool offline)>((Users[Math.Min(Logins++, 1)], false)),
            "Logout" => Task.FromResult(++Logouts > 0),
            _ => Empty(method.ReturnType),
        };
    }

    // The data provider, configured for a user online or offline.
    public class Configured : DispatchProxy
    {
        /// <summary>
        /// One entry per Configure call: the username passed (null if no User was given) and the
        /// offline flag.
        /// </summary>
        public readonly List<(string? user, bool offline)> Calls = [];
        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            if (method!.Name == "Configure") Calls.Add(((args![0] as User)?.Username, (bool)args[1]!));
            return Empty(method.ReturnType);
        }
    }

    // The offline state file's folder.
    public class StateFolder : DispatchProxy
    {
        public string Folder = "";
        protected override object? Invoke(MethodInfo? method, object?[]? args) =>
            method!.Name == "get_AppOfflineStateFolder" ? Folder : Empty(method.ReturnType);
    }

    /// <summary>
    /// Shared default answers: a completed Task, true for Task&lt;bool&gt;, a default instance for
    /// value types, and null otherwise.
    /// </summary>
    static object? Empty(Type type) =>
        type == typeof(Task) ? Task.CompletedTask
        : type == typeof(Task<bool>) ? Task.FromResult(true)
        : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;

    // Signed in online, the app goes offline when the offline state file says so; going online again
    // under another account fails the switch, signs that account out and configures the data for
    // the signed-in user offline again.
    [Fact]
    public async Task Going_online_under_another_account_stays_offline_over_the_users_data()
    {
        var auth = DispatchProxy.Create<IBaseballAuthenticationService, Accounts>();
        var accounts = (Accounts)(object)auth;
        var data = DispatchProxy.Create<IBaseballDataProvider, Configured>();
        var configuration = DispatchProxy.Create<IOfflineConfiguration, StateFolder>();
        // The temp folder is set on the proxy and kept in a local, so the test saves state files
        // where the controller reads them.
        var folder = ((StateFolder)(object)configuration).Folder = Directory.CreateTempSubdirectory().FullName;
        using var controller = new ApplicationController(new Lazy<IBaseballDataProvider>(() => data), auth, configuration);
        // Polls every 50 ms, up to 200 times (about ten seconds), and returns without failing; the
        // asserts afterwards catch a switch that never happened.
        async Task Until(Func<bool> done) { for (var i = 0; i < 200 && !done(); i++) await Task.Delay(50); }

        // The first sign-in is the analyst online, which gives the first Configure call,
        // ("analyst", false).
        await controller.Login(false, Task.FromResult);
        // A ForcedOffline state for the analyst makes the controller go offline and configure the
        // data offline.
        new OfflineSessionState("u1", "analyst", OfflineDataMode.ForcedOffline).Save(folder);
        await Until(() => controller.State.Current.Offline);
        // A ForcedOnline state starts a switch to the cloud, and the second login answers as the
        // coach.
        new OfflineSessionState("u1", "analyst", OfflineDataMode.ForcedOnline).Save(folder);
        // The wait ends once the second login has happened and the switch has finished.
        await Until(() => accounts.Logins == 2 && !controller.State.Current.SwitchingToCloud);

        Assert.Equal(1, accounts.Logouts);
        Assert.Equal("analyst", controller.State.Current.User!.Username);
        Assert.True(controller.State.Current.Offline);
        // The data is configured online at the first sign-in, offline after the ForcedOffline
        // file, and offline again after the switch under the coach fails.
        Assert.Equal([("analyst", false), ("analyst", true), ("analyst", true)], ((Configured)(object)data).Calls);
        Directory.Delete(folder, true);
    }

    // The identity server can't be reached (its discovery document fails to load).
    public class Unreachable : DispatchProxy
    {
        /// <summary>
        /// Login faults as when the discovery document can't load. InterceptRefresh gets an empty
        /// disposable instead of null.
        /// </summary>
        protected override object? Invoke(MethodInfo? method, object?[]? args) => method!.Name switch
        {
            "Login" => Task.FromException<bool>(new InvalidOperationException("Error loading discovery document")),
            "InterceptRefresh" => System.Reactive.Disposables.Disposable.Empty,
            _ => method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null,
        };
    }

    // Remembered and without the servers, the user kept in the local store signs in offline if he is an administrator.
    [Theory]
    [InlineData(global::LanvaLix.Security.UserType.Admin, true)]
    [InlineData(global::LanvaLix.Security.UserType.Standard, false)]
    public async Task Only_an_administrator_signs_in_offline_over_his_local_store(global::LanvaLix.Security.UserType type, bool signsIn)
    {
        // The user kept in the local store; only its Type changes between the two cases.
        var kept = new global::LanvaLix.Security.User { Id = "u-admin", Iid = 9, Username = "admin", Type = type, Scope = [], Team = new global::LanvaLix.Sport.TeamRef { Id = "t1", Iid = 1 } };
        // The security store fake answers Local.GetMeUser with the kept user, so only local data
        // is available while the identity server is unreachable.
        var auth = new OfflineBaseballAuthenticationService(DispatchProxy.Create<IAuthenticationService, Unreachable>(),
            Pelberia.Tests.Baseball.FakeOf.Create<Pelberia.Client.ISynergyClient>(),
            Pelberia.Tests.Baseball.FakeOf.Create<ISecurityDataProvider>(("Local.GetMeUser", Task.FromResult(kept))),
            Pelberia.Tests.Baseball.FakeOf.Create<ITeamDataProvider>(),
            Pelberia.Tests.Baseball.FakeOf.Create<IOfflineBaseballAuthenticationServiceUserContext>());

        // A standard user kept locally is refused with LoginFailedException.
        if (!signsIn)
        {
            await Assert.ThrowsAsync<LoginFailedException>(() => auth.Login(true));
            return;
        }
        // The administrator comes back offline, with the Administrator role.
        var (user, offline) = await auth.Login(true);
        Assert.True(offline);
        Assert.Equal(("admin", UserRole.Administrator), (user.Username, user.Role));
    }
    // The local store notes whose profile is current when the signed-in user is saved in it.
    public class Kept : DispatchProxy
    {
        /// <summary>
        /// The same UserContext the authentication service uses. SavedUnder records the current
        /// profile's user name at the moment SaveMeUser is called.
        /// </summary>
        public Pelberia.Baseball.Data.Offline.UserContext Context = null!;
        public string? SavedUnder;
        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            if (method!.Name == "SaveMeUser") SavedUnder = Context.Current?.UserName;
            return Empty(method.ReturnType);
        }
    }

    // With the administrator's offline account stored, the analyst signs in online: his record goes
    // to his own store, not to the administrator's (whose offline sign-in reads it).
    [Fact]
    public async Task Another_account_signing_in_keeps_his_record_in_his_own_store()
    {
        var context = new Pelberia.Baseball.Data.Offline.UserContext();
        // The administrator's profile is current before the analyst signs in.
        context.Current = new Pelberia.Baseball.Data.Offline.UserProfile(new global::LanvaLix.Security.User { Id = "u-admin", Username = "admin", Scope = [] });
        var local = DispatchProxy.Create<ISecurityDataProvider, Kept>();
        ((Kept)(object)local).Context = context;
        var analyst = new global::LanvaLix.Security.User { Id = "u1", Iid = 1, Username = "analyst", Type = global::LanvaLix.Security.UserType.Standard, Scope = [], Team = new global::LanvaLix.Sport.TeamRef { Id = "t1", Iid = 1 } };
        // The web sign-in succeeds and Web.GetMeUser gives the analyst. Local resolves to the Kept
        // proxy, and the service's user context wraps the same context object.
        var auth = new OfflineBaseballAuthenticationService(
            Pelberia.Tests.Baseball.FakeOf.Create<IAuthenticationService>(("Login", Task.FromResult(true)), ("InterceptRefresh", System.Reactive.Disposables.Disposable.Empty)),
            Pelberia.Tests.Baseball.FakeOf.Create<Pelberia.Client.ISynergyClient>(),
            Pelberia.Tests.Baseball.FakeOf.Create<ISecurityDataProvider>(("Web.GetMeUser", Task.FromResult(analyst)), ("Local", local)),
            Pelberia.Tests.Baseball.FakeOf.Create<ITeamDataProvider>(),
            new OfflineBaseballAuthenticationServiceUserContext(context));

        var (user, offline) = await auth.Login(false);

        Assert.Equal(("analyst", false), (user.Username, offline));
        // "analyst" means the current profile was switched to the analyst before his record was
        // saved.
        Assert.Equal("analyst", ((Kept)(object)local).SavedUnder);
    }
}
