/*
 * Extension methods that adapt the data provider interfaces for common callers.
 * RegisterRetryQueryConfirmation installs a callback that answers each failed query in one of
 * three ways: null, true after a short wait, or whatever the caller's confirm returns. The
 * single-key lookups wrap one id in a one-element collection, call the batch method and return the
 * first item, or null when there is none. The Try methods turn failures into null or a logged
 * warning instead of an exception.
 */
using Newtonsoft.Json;
using Pelberia.Api.Commands;
using Pelberia.Baseball.Data.Contracts;
using Pelberia.Baseball.DataContracts;
using Pelberia.Client;
using Pelberia.Client.Web;
using Pelberia.Common;
using Pelberia.Common.Security;
using LanvaLix; using LanvaLix.Annotation; using LanvaLix.Assets; using LanvaLix.Baseball; using LanvaLix.Baseball.Practice; using LanvaLix.Notification; using LanvaLix.Operations; using LanvaLix.Security;
using JetBrains.Annotations;
using LanvaLix.Config;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Pelberia.Baseball.Data.Provider;

public static partial class Extensions
{
    /// <summary>
    /// The callback reads dataProvider.Mode and authService each time a query fails, not once at
    /// registration, so later changes to mode or token state take effect at once. The returned
    /// IDisposable comes from the provider's own registration.
    /// </summary>
    public static IDisposable RegisterRetryQueryConfirmation(this IBaseballDataProvider dataProvider,
        IAuthenticationService authService, Func<CancellationToken, Task<bool>> confirm)
    {
        return dataProvider.RegisterRetryQueryConfirmation(async y =>
        {
            var x = (e: y.ex, online: y.ping, cancel: y.cancellation);
            // && binds tighter than ||. Any mode other than Online gives null, as does an
            // online failure while the access token is being refreshed after waking from sleep.
            if (dataProvider.Mode != OfflineDataMode.Online || x.online && authService.IsRefreshingAccessTokenAfterWakeUpFromSleep)
                return null;

            // When the token is null or empty, an unauthorized error falls through to the checks
            // below instead of waiting. The two-second wait observes the cancellation token, so a
            // cancelled wait throws rather than answering true.
            if (x.e.IsUnauthorized() && !authService.AccessToken.IsNullOrEmpty())
            {
                await Task.Delay(TimeSpan.FromSeconds(2), x.cancel); return true;
            }

            // Example: ping false with a connection failure still asks confirm, while ping false
            // with any other error returns null.
            if (x.online || x.e.IsConnectionFailed())
                return await confirm(x.cancel);

            return null;
        });
    }

    public static async Task<AppStorage?> GetById(this IConfigurationDataProvider @this, string configurationId,
        CancellationToken cancellation = default)
    {
        var result = await @this.GetById([configurationId], cancellation);
        return result.FirstOrDefault();
    }

    /// <summary>
    /// Any exception, cancellation included, becomes null, so callers see no difference between a
    /// failed call and a null tracker.
    /// </summary>
    public static async Task<GameTracker?> TryGetGameTracker(this IOperationsDataProvider @this, uint gameIid,
        CancellationToken cancellation = default)
    {
        try
        {
            return await @this.GetGameTracker(gameIid, cancellation);
        }
        catch
        {
            return null;
        }
    }

    public static async Task<PracticeSessionAnnotation?> GetBySession(
        this IPracticeSessionAnnotationDataProvider @this, string sessionId, CancellationToken cancellation = default)
    {
        var result = await @this.GetBySession([sessionId], cancellation);
        return result.FirstOrDefault();
    }

    /// <summary>
    /// The error is logged as an Authentication warning and never rethrown, so awaiting this does
    /// not fault because of SendFingerprint.
    /// </summary>
    public static async Task TrySendFingerprint(this ISecurityDataProvider security)
    {
        try
        {
            await security.SendFingerprint();
        }
        catch (Exception e)
        {
            security.LogWarning("Authentication", e, "Failed to send fingerprint.", null, nameof(TrySendFingerprint));
        }
    }

    public static async Task<TrainingWorkoutLabel?> GetById(this ITrainingWorkoutLabelDataProvider @this,
        string labelId, CancellationToken cancellation = default)
    {
        var result = await @this.GetById([labelId], cancellation);
        return result.FirstOrDefault();
    }
}
