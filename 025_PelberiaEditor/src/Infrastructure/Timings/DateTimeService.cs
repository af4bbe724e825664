/*
 * Provides the current local and UTC time from the system clock.
 */
using System;
using Pelberia.Editor.Infrastructure.Interfaces;

namespace Pelberia.Editor.Infrastructure.Timings
{
    public class DateTimeService : IDateTimeService
    {
        public DateTime Now => DateTime.Now;
        public DateTime UtcNow => DateTime.UtcNow;
    }
}
