/*
 * Runs online queries and commands through an IOnline instance inside an OpenTelemetry activity
 * tagged with the description and the Online store type. The activity is marked Ok, or enriched
 * from the exception before it is rethrown. ExecuteQuery hands the query to TryQuery wrapped in a
 * DataMetric scope and can swallow NotAuthorizedException. ExecuteCommand hands the command to
 * TryCommand together with the audit context.
 */
using System.Diagnostics;
using Pelberia.Client.Data.Composition.Telemetry;
using Pelberia.Client.Telemetry;
using Serilog;
using Pelberia.Data.OfflineSupport.Audit;
using Pelberia.Data.Utils;
using Pelberia.Data.Web;

namespace Pelberia.Data.Composition;

public static class OnlineExtensions
{
    public static async Task<(AttemptResult<T>?, bool)> ExecuteQuery<T>(this IOnline online, Func<CancellationToken, Task<T>> onlineTsk, string description, bool ignoreNotAuthorizedExceptions, CancellationToken cancellation)
    {
        // The online task is obtained before the activity starts, and the activity then spans the
        // await of that task.
        var onlineTask = online.TryQuery(async () =>
        {
            using (new DataMetric(DataStoreType.Online, description))
            {
                return await onlineTsk(cancellation).ConfigureAwait(false);
            }
        });
        using var _ = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Data.QueryOnline);
        _?.SetTag(Keys.Properties.QueryDescription, description);
        _?.SetTag(Keys.Properties.DataStoreType, DataStoreType.Online);
        try
        {
            await onlineTask.ConfigureAwait(false);
            _?.SetStatus(ActivityStatusCode.Ok);
        }
        catch (NotAuthorizedException ex)
        {
            _?.EnrichFromException(ex, "Not authorized");
            if (ignoreNotAuthorizedExceptions)
            {
                Log.Warning(ex, "Ignored NotAuthorizedException");
            }
            else
            {
                throw;
            }
        }
        catch (Exception ex)
        {
            _?.EnrichFromException(ex, "Failed to query online data");
            throw;
        }

        // Control reaches here only if the task completed or faulted with an ignored
        // NotAuthorizedException, so the flag is true only in that ignored case and the result is
        // then null.
        return (!onlineTask.IsFaulted ? onlineTask.Result : null, onlineTask.IsFaulted);
    }

    public static async Task<AttemptResult> ExecuteCommand(this IOnline online, Func<Task> command, IAuditContext? auditContext, string description)
    {
        using var _ = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Data.CommandOnline);
        _?.SetTag(Keys.Properties.QueryDescription, description);
        _?.SetTag(Keys.Properties.DataStoreType, DataStoreType.Online);
        try
        {
            var result = await online.TryCommand(async () => await command(), auditContext).ConfigureAwait(false);
            // A failed attempt that returns instead of throwing still marks the activity as Error
            // and records whether local changes are dropped.
            _?.SetStatus(result.Success ? ActivityStatusCode.Ok : ActivityStatusCode.Error);
            _?.SetTag(Keys.Properties.CommandDropLocalChanges, result.DropLocalChanges);
            return result;
        }
        catch (Exception ex)
        {
            _?.EnrichFromException(ex);
            throw;
        }
    }
}
