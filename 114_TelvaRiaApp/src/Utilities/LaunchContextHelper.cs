/*
 * Turns command-line style arguments into a LaunchContext and pushes it to the application state
 * provider resolved from the current AppContainer, so that container must already be set up.
 */
using TelvaRia.Core;
using TelvaRia.Core.StateProviders;

namespace TelvaRia.App.Utilities
{
    public static class LaunchContextHelper
    {
        public static void BroadcastLaunchContext(string args)
        {
            BroadcastLaunchContext(new []{args});
        }

        public static void BroadcastLaunchContext(string[] args)
        {
            var applicationStateProvider = AppContainer.Current.GetInstance<IApplicationStateProvider>();
            var context = LaunchContext.FromArgs(args);
            applicationStateProvider.LaunchContext.Send(context);
        }
    }
}
