/*
 * Adds the logged-in user's id to log events. The constructor's subscription keeps the latest id
 * current, Enrich stamps it on each event, and Dispose ends the subscription.
 */
using System;
using Serilog.Core;
using Serilog.Events;
using TelvaRia.Model.Services;

namespace TelvaRia.Core.Logging
{
    public class UserIdEnricher : ILogEventEnricher, IDisposable
    {
        private const string UserIdPropertyName = "userId";
        private readonly IDisposable _authenticationStateObserver;
        private string _userId;

        public UserIdEnricher(IAuthenticationService authenticationService)
        {
            _authenticationStateObserver = authenticationService.LoggedIn.Subscribe(user =>
            {
                // A null user clears the id, so events logged afterwards carry no userId.
                _userId = user?.Id.Id;
            });
        }

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            if (string.IsNullOrWhiteSpace(_userId))
                return;

            var userIdProperty = new LogEventProperty(UserIdPropertyName, new ScalarValue(_userId));

            // An event that already has a userId property keeps its own value.
            logEvent.AddPropertyIfAbsent(userIdProperty);
        }

        public void Dispose()
        {
            _authenticationStateObserver?.Dispose();
        }
    }
}
