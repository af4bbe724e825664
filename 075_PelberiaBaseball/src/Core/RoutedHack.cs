/*
 * Adds an extension method on ViewModelBase that runs the given action at once, without using the
 * view model.
 */
using System;
using Pelberia.Common;

namespace Pelberia.Baseball.Core
{
    public static class RoutedHack
    {
        [Obsolete("remove usage workign in avalonia 0.6.2 TODO: find the real reason for the problem now it's just dislaying some time and executing the action")]
        public static void ExecuteAfterNavigatedHack(this ViewModelBase viewModel,Action action)
        {
            // Runs synchronously on the caller's thread; any exception from action reaches the
            // caller.
            action();
        }
    }
}
