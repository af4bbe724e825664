using Avalonia.Headless.XUnit;
using Pelberia.Security.IdentityServer;
using Pelberia.Security.IdentityServer.Win2;
using Pelberia.Session.WebResult;
using Pelberia.Tests.Client;
using Pelberia.Video.Express.Client;
using Pelberia.Video.Express.Models;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Services;

using static Pelberia.Tests.VideoExpress.LoginViewModelTests;

namespace Pelberia.Tests.VideoExpress;

public class IdentitySignInTests
{
    // With an identity server configured, the login signs in through the identity service the app
    // registers, over the sign-in dialog its start registers: the dialog goes to the identity
    // server's page and is sent back with the code; signing out goes through the dialog as well, and
    // signing in again works.
    [AvaloniaFact]
    public async Task Signing_in_goes_through_the_identity_servers_page_in_the_sign_in_dialog()
    {
        using var identity = new LocalIdentityServer();
        var configuration = Fake<IConfigurationService>(out _, (m, _) => m.Name switch
        {
            "get_IdentityServerAuthorityUrl" => identity.Authority,
            "get_UseVideoExpressClient" => true,
            _ => null,
        });
        var web = Fake<IWebServiceClient>(out _, (m, _) => m.Name == nameof(IWebServiceClient.IsNetworkAvailable) ? true : null);
        var api = Fake<IVideoExpressApiService>(out _, (m, _) => m.Name switch
        {
            nameof(IVideoExpressApiService.GetConfig) => Task.FromResult(new CustomerConfig()),
            nameof(IVideoExpressApiService.GetMe) => Task.FromResult(new Customer
            {
                CustomerId = 1, CustomerTeamId = 2, CustomerLeagueId = 3, SportId = 1, UserId = "u1",
                Sports = new() { 1 }, Angles = new(), FilmExchangeInvites = new(), Scopes = new(),
            }),
            _ => null,
        });
        var signIn = new BrowserLoginDialogIdentityServerService(new IdentityServerConfiguration(configuration),
            () => new IdentityLoginDialogWin(1.0), new TokenRefreshTests.StoredToken(), new TokenRefreshTests.AwakeSystem());
        var user = new UserService(configuration, Fake<IUserPreferencesService>(out _), signIn, web, api);

        Assert.True((await user.Login()).Success);
        Assert.Equal((signIn.AccessToken, 1), (user.Token, user.Credential.CustomerID));
        Assert.True(await user.Logout(forceLogout: false));
        Assert.Null(signIn.AccessToken);
        Assert.True((await user.Login()).Success);

        Assert.Equal(new[] { "/authorize", "/endsession", "/authorize" }, identity.Paths.Where(p => p is "/authorize" or "/endsession"));
    }
}
