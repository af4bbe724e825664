/*
 * Times an asynchronous data action and writes one log entry when it finishes. On success that is
 * an information entry with the elapsed milliseconds; on failure it is an error entry with the
 * exception, which is then rethrown. The void overload wraps its action to return a null object so
 * both overloads share one path. Arguments are turned into strings before they are logged.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using Pelberia.Baseball.Data.Provider;

namespace Pelberia.Baseball.Data
{
    public static partial class DataServiceLogBase
    {
        /// <summary>
        /// Inside a static field initializer the current method is the type initializer, so this is
        /// the declaring class itself, used as the log source.
        /// </summary>
        private static readonly Type _thisType = MethodBase.GetCurrentMethod().DeclaringType;

        public static async Task LogDataAction(Func<Task> action, 
            [CallerMemberName] String dataAction = null, String messageTemplate = "", params Object[] args)
        {
            await LogDataAction(async () =>
            {
                await action();
                return (Object) null;
            }, dataAction, messageTemplate, args);

        }

        /// <summary>
        /// Runs the data action and logs how long it took, or its error, under the action's name
        /// with the message template and its arguments; the error is passed on.
        /// </summary>
        public static async Task<T> LogDataAction<T>(Func<Task<T>> action,
            [CallerMemberName] String dataAction = null, String messageTemplate = "", params Object[] args)
        {
            var logArgs = ProcessArgs(args);
            var watch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                var result = await action();
                // Doubled braces leave a literal {ElapsedMs} placeholder; prepending the elapsed
                // time binds it first, ahead of the template's own arguments.
                _thisType.LogInformation("Data", $"{dataAction} done in {{ElapsedMs}} ms. {messageTemplate}",
                    logArgs.Prepend(watch.ElapsedMilliseconds).ToArray());
                return result;
            }
            catch (Exception ex)
            {
                _thisType.LogError("Data", ex, $"{dataAction} failed after {{ElapsedMs}} ms. {messageTemplate}",
                    logArgs.Prepend(watch.ElapsedMilliseconds).ToArray());
                throw;
            }
        }

        private static List<Object> ProcessArgs(params Object[] args)
        {
            return args.Select(o =>
            {
                if (o is Exception)
                    return o;
                try
                {
                    return o?.ToString();
                }
                catch (Exception ex)
                {
                    // A failing ToString is replaced by a message so one bad argument does not
                    // make logging throw; exceptions are kept as objects and nulls stay null.
                    return "Exeption:" + ex.Message;
                }
            }).ToList();
        }
    }
}
