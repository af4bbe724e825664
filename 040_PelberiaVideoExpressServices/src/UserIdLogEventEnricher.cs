/*
 * Serilog enricher that adds a UserID property to each log event from the user service's
 * credential, skipping the event when the ID is null or empty and leaving any existing UserID
 * property unchanged.
 */
using Serilog.Core;
using Serilog.Events;
using Pelberia.VideoExpress.Model.Interfaces;

namespace Pelberia.VideoExpress.Services
{
    public class UserIDLogEventEnricher : ILogEventEnricher
    {
        private IUserService _userService;

        public UserIDLogEventEnricher(IUserService userService)
        {
            _userService = userService;
        }

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            var userId = _userService?.Credential.UserID;
            if (string.IsNullOrEmpty(userId))
                return;

            logEvent.AddPropertyIfAbsent(new LogEventProperty("UserID", new ScalarValue(userId)));
        }
    }
}
