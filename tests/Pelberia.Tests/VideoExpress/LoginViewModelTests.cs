/*
 * Tests the login view model against interface doubles built on DispatchProxy, where a Recorder
 * logs each call's name and arguments and answers from an optional function, else with an empty
 * result. The first test runs the login command against a web client that refuses the post. It
 * then reads the typed credentials out of the recorded arguments and checks the failure
 * notification. The second test invokes the private saved-credential attempt under a
 * synchronization context that runs posted callbacks inline and keeps what they throw.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using ReactiveUI;
using Pelberia.Common.Security;
using Pelberia.Common.Services;
using Pelberia.Session.WebResult;
using Pelberia.Video.Express.Client;
using Pelberia.VideoExpress.Core.Resources;
using Pelberia.VideoExpress.Core.ViewModels;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Services;

namespace Pelberia.Tests.VideoExpress;

public class LoginViewModelTests
{
    [Fact]
    public async Task Login_without_identity_server_sends_the_typed_credentials_and_a_refusal_shows_the_failure()
    {
        // The legacy main API is the web client: it records the login call and refuses it.
        var web = Fake<IWebServiceClient>(out var webCalls,
            (m, _) => m.Name switch
            {
                nameof(IWebServiceClient.IsNetworkAvailable) => true,
                nameof(IWebServiceClient.DoPostMethodRequest) => Task.FromResult(new WebRequestResult { Success = false }),
                _ => null,
            });
        var notifications = Fake<INotificationService>(out var shown);
        var configuration = new ConfigurationService(); // no IdentityServerAuthorityUrl configured
        var userService = new UserService(configuration, Fake<IUserPreferencesService>(out _),
            Fake<IAuthenticationService>(out _), web, Fake<IVideoExpressApiService>(out _));
        var login = new LoginViewModel(Fake<IScreen>(out _), userService, Fake<INavigationService>(out _),
            notifications, Fake<IAppWindowManager>(out _), configuration, Fake<IUserPreferencesService>(out _))
        {
            Email = "coach@example.com",
            Password = "s3cret",
        };

        // Casting to ReactiveCommand gives an Execute observable the test can await, so every
        // recorded call is in place before the asserts run.
        await ((ReactiveCommand<Unit, Unit>)login.LoginCommand).Execute();

        var post = Assert.Single(webCalls, c => c.Method == nameof(IWebServiceClient.DoPostMethodRequest));
        // The fourth argument holds the post's parameters as one object array, and each value is
        // read one place after its name.
        var args = ((object[])post.Args[3]).Select(a => a?.ToString()).ToList();
        Assert.Equal("Login", post.Args[1]);
        Assert.Equal("coach@example.com", args[args.IndexOf("username") + 1]);
        Assert.Equal("s3cret", args[args.IndexOf("password") + 1]);
        var message = Assert.Single(shown, c => c.Method == nameof(INotificationService.ShowMessage));
        Assert.Equal(Master.AuthenticationFailed, message.Args[0]);
        Assert.Equal(Master.LoginFailed, message.Args[1]);
    }

    // A saved-credential sign-in that fails (here the network) leaves the form idle for a manual
    // sign-in; the failure does not escape the fire-and-forget attempt.
    [Fact]
    public void A_failing_saved_credential_login_leaves_the_form_idle()
    {
        // Only LoginWithSavedCredentials is answered, with a faulted task; every other call falls
        // through to the Recorder's defaults.
        var userService = Fake<IUserService>(out _, (m, _) => m.Name == nameof(IUserService.LoginWithSavedCredentials)
            ? Task.FromException<Pelberia.VideoExpress.Model.Models.LoginResult>(new HttpRequestException("No network"))
            : null);
        var login = new LoginViewModel(Fake<IScreen>(out _), userService, Fake<INavigationService>(out _),
            Fake<INotificationService>(out _), Fake<IAppWindowManager>(out _), new ConfigurationService(), Fake<IUserPreferencesService>(out _));
        // Installing the collector before the call means anything the attempt posts to the current
        // context runs inline in Post, where an exception is caught and kept for the assert.
        var context = new ThrownCollector();
        var previous = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(context);
        try
        {
            typeof(LoginViewModel).GetMethod("TryLoginWithSavedCredentials", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(login, null);
        }
        finally
        {
            // Restoring in finally keeps the collector from staying on this thread after the test,
            // even when the invoke throws.
            SynchronizationContext.SetSynchronizationContext(previous);
        }

        Assert.Empty(context.Thrown);
        Assert.True(login.IsIdle);
    }

    /// <summary>Runs what is posted to it at once and keeps what it throws.</summary>
    private sealed class ThrownCollector : SynchronizationContext
    {
        public List<Exception> Thrown { get; } = new();

        public override void Post(SendOrPostCallback d, object state)
        {
            // The callback runs synchronously on the caller's thread, so the asserts after the
            // invoke already see its outcome.
            try { d(state); }
            catch (Exception x) { Thrown.Add(x); }
        }
    }

    /// <summary>An interface fake that records its calls (the Editor's start tests use it too).</summary>
    internal static T Fake<T>(out List<(string Method, object[] Args)> calls, Func<MethodInfo, object[], object> answer = null)
    {
        // The proxy implements T and sends every call to Recorder.Invoke; casting it back to
        // Recorder reaches its Answer and Calls.
        var proxy = DispatchProxy.Create<T, Recorder>();
        var recorder = (Recorder)(object)proxy!;
        recorder.Answer = answer;
        // The out list is the recorder's own list, so it keeps filling with calls made after Fake
        // returns.
        calls = recorder.Calls;
        return proxy;
    }

    /// <summary>Records every call; answers with the given function, else with an empty result.</summary>
    public class Recorder : DispatchProxy
    {
        public List<(string Method, object[] Args)> Calls { get; } = new();
        public Func<MethodInfo, object[], object> Answer { get; set; }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            Calls.Add((method.Name, args));
            var type = method.ReturnType;
            // A null answer falls through to the defaults, so an answer function need only handle
            // the methods it cares about.
            if (Answer?.Invoke(method, args) is { } answer) return answer;
            if (type == typeof(Task)) return Task.CompletedTask;
            // For Task<TResult>, Task.FromResult is made generic by reflection with TResult's
            // default: Task<bool> gets a completed false, and a reference result gets null.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var result = type.GenericTypeArguments[0];
                return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(result)
                    .Invoke(null, new[] { result.IsValueType ? Activator.CreateInstance(result) : null });
            }
            // Void and reference returns give null, and other value types get their default
            // instance.
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }
}
