using System;

namespace Pelberia.VideoExpress.Model
{
    /// <summary>
    ///     Provides a definition for the legacy display time zone.
    /// </summary>
    public static class LegacyDisplayTimeZone
    {
        /// <summary>
        ///     The legacy display time zone's identifier.
        /// </summary>
        public const string Id = @"VideoExpress/LegacyUtcMinus5";

        /// <summary>
        ///     The legacy display time zone's display name.
        /// </summary>
        private const string DisplayName = @"(UTC-05:00) VideoExpress Legacy";

        /// <summary>
        ///     Gets the legacy time zone.
        /// </summary>
        /// <value>
        ///     The legacy time zone.
        /// </value>
        public static TimeZoneInfo Value { get; } = Create();

        /// <summary>
        ///     Creates the legacy time zone.
        /// </summary>
        /// <returns>The time zone.</returns>
        private static TimeZoneInfo Create()
        {
            return TimeZoneInfo.CreateCustomTimeZone(
                                                     Id,
                                                     TimeSpan.FromHours(-5),
                                                     DisplayName,
                                                     DisplayName,
                                                     DisplayName,
                                                     null,
                                                     true
                                                    );
        }
    }
}
