using System.Reflection;
using Pelberia.Baseball.App;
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
        public int RefreshTokenCleared;
        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            if (method!.Name == "ClearRefreshToken") RefreshTokenCleared++;
            return method.Name switch
            {
                "Login" => Task.FromResult<(User user, bool offline)>((null!, false)),
                "get_Error" => AuthenticationError.AccessDenied,
                _ => method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null,
            };
        }
    }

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
}
