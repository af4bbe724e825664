/*
 * Holds the display time zone, restoring it from the stored preference id at construction. It
 * falls back to the legacy zone when that id is null, unknown or invalid. Setting a new zone
 * writes its id back to preferences and raises DisplayTimeZoneChanged, while setting an equal zone
 * does nothing. The list of offered zones puts the legacy zone first, ahead of the system zones.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Interfaces;

namespace Pelberia.VideoExpress.Services
{
    public sealed class TimeZoneService : ITimeZoneService
    {
        private readonly IUserPreferencesService _userPreferences;
        private TimeZoneInfo _displayTimeZone;

        public event EventHandler<TimeZoneInfo> DisplayTimeZoneChanged;

        public ReadOnlyCollection<TimeZoneInfo> TimeZones { get; } = GetTimeZones();

        public TimeZoneService(IUserPreferencesService userPreferences)
        {
            _userPreferences = userPreferences ?? throw new ArgumentNullException(nameof(userPreferences));
            _displayTimeZone = TryResolveTimeZone(_userPreferences.DisplayTimeZone) ?? LegacyDisplayTimeZone.Value;
        }

        public TimeZoneInfo DisplayTimeZone
        {
            get => _displayTimeZone;
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));

                // An equal zone returns early, so neither the preference write nor the change
                // event happens.
                if (value.Equals(_displayTimeZone))
                    return;

                _displayTimeZone = value;
                _userPreferences.DisplayTimeZone = value.Id;
                // The field and the preference are updated before the event fires, so handlers
                // that read DisplayTimeZone see the new zone.
                DisplayTimeZoneChanged?.Invoke(this, value);
            }
        }

        private static ReadOnlyCollection<TimeZoneInfo> GetTimeZones()
        {
            var timeZones = new List<TimeZoneInfo>();
            timeZones.Add(LegacyDisplayTimeZone.Value);
            timeZones.AddRange(TimeZoneInfo.GetSystemTimeZones());
            return timeZones.AsReadOnly();
        }

        private static TimeZoneInfo TryResolveTimeZone(string timeZoneId)
        {
            if (timeZoneId == null)
                return null;

            // This reserved id maps to the legacy zone, which is not looked up among the system
            // zones.
            if (timeZoneId == "VideoExpress/LegacyUtcMinus5")
                return LegacyDisplayTimeZone.Value;

            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
            }
            catch (TimeZoneNotFoundException)
            {
                return null;
            }
            catch (InvalidTimeZoneException)
            {
                return null;
            }
        }
    }
}
