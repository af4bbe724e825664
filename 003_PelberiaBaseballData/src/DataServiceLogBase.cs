using System.Reflection;
using System.Runtime.CompilerServices;
using Pelberia.Baseball.Data.Provider;

namespace Pelberia.Baseball.Data
{
    public static partial class DataServiceLogBase
    {
        private static readonly Type _thisType = MethodBase.GetCurrentMethod().DeclaringType;

        /// <summary>
        /// The void action is wrapped to return null so it can share the result-returning overload.
        /// </summary>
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
        /// Arguments are turned into strings up front. Exceptions are kept as objects, and a
        /// ToString that throws becomes a message instead of propagating.
        /// </summary>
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
                    return (Object)("Exeption:" + ex.Message);
                }
            }).ToList();
        }
    }
}
