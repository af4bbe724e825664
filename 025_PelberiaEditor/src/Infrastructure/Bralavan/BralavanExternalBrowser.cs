/*
 * Carries out the OIDC browser step by opening the start URL through the application, then waiting
 * until an auth redirect event delivers the callback URL. Only one wait is pending at a time: a
 * new call cancels the previous one, and the event handler completes whichever wait is current.
 */
using Duende.IdentityModel.OidcClient.Browser;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Infrastructure.Bralavan;

public class BralavanExternalBrowser : IBrowser
{
    private readonly IApplication _application;
    private TaskCompletionSource<string>? _authRedirects;

    public BralavanExternalBrowser(IApplication application, IEventManager eventManager)
    {
        _application = application;

        eventManager.GetEvent<AuthRedirectEvent>().Subscribe(HandleAuthRedirect);
    }
    
    public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
    {
        // Cancels the wait of any earlier call so that its caller stops waiting.
        _authRedirects?.TrySetCanceled(CancellationToken.None);
        var authRedirects = new TaskCompletionSource<string>();
        _authRedirects = authRedirects;

        cancellationToken.Register(() =>
        {
            authRedirects.TrySetCanceled(CancellationToken.None);
        });

        // Turns the '@@' marker back into '#', reversing the swap made on the authority URL in the
        // server configuration.
        _application.NavigateToUri(options.StartUrl.Replace("@@", "#"));

        var res = await _authRedirects.Task;

        // The result type is always Success, because a cancelled wait surfaces as a
        // TaskCanceledException from the await instead.
        return new BrowserResult
        {
            ResultType = BrowserResultType.Success,
            Response = res
        };
    }

    private void HandleAuthRedirect(AuthRedirectEventArgs args)
    {
        // A redirect that arrives with no pending wait is ignored, and a second redirect for an
        // already completed wait has no effect because TrySetResult returns false.
        _authRedirects?.TrySetResult(args.RedirectUrl);
    }
}
