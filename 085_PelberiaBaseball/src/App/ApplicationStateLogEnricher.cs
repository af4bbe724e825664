/*
 * Adds the current user's id, name and role to every Serilog event, plus Offline,
 * SwitchingToOffline, SwitchingToCloud and SyncingToCloud properties only when those flags are
 * true. Events are left untouched while no user is logged in.
 */
using Serilog.Core;
using Serilog.Events;
using Pelberia.Baseball.App;
using System;

namespace Pelberia.Baseball.App
{
    public sealed class ApplicationStateLogEnricher : ILogEventEnricher
    {
        /// <summary>
        /// Lazy, so the state provider is resolved on the first enrichment rather than when the
        /// enricher is built.
        /// </summary>
        private readonly Lazy<IApplicationStateProvider> _appStateProvider;

        public ApplicationStateLogEnricher(Lazy<IApplicationStateProvider> appState)
        {
            _appStateProvider = appState ?? throw new ArgumentNullException(nameof(appState));
        }

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            var user = _appStateProvider.Value.Current.User;

            if (user == null)
                return;

            // AddOrUpdateProperty overwrites a property of the same name that is already on the
            // event.
            logEvent.AddOrUpdateProperty(
                new LogEventProperty(
                    "UserId",
                    new ScalarValue(user.Id.Id)));

            logEvent.AddOrUpdateProperty(
                new LogEventProperty(
                    "Username",
                    new ScalarValue(user.Username)));

            logEvent.AddOrUpdateProperty(
                new LogEventProperty(
                    "UserRole",
                    new ScalarValue(user.Role.ToString())));

            // Each flag is added only when true, so a missing property means false. Current is
            // read again for each check, so the values come from whatever state is current at that
            // moment.
            if (_appStateProvider.Value.Current.Offline)
            {
                logEvent.AddOrUpdateProperty(
                    new LogEventProperty(
                        "Offline",
                        new ScalarValue(true)));
            }

            if (_appStateProvider.Value.Current.SwitchingToOffline)
            {
                logEvent.AddOrUpdateProperty(
                    new LogEventProperty(
                        "SwitchingToOffline",
                        new ScalarValue(true)));
            }

            if (_appStateProvider.Value.Current.SwitchingToCloud)
            {
                logEvent.AddOrUpdateProperty(
                    new LogEventProperty(
                        "SwitchingToCloud",
                        new ScalarValue(true)));
            }

            if (_appStateProvider.Value.Current.SyncingToCloud)
            {
                logEvent.AddOrUpdateProperty(
                    new LogEventProperty(
                        "SyncingToCloud",
                        new ScalarValue(true)));
            }
        }
    }
}
