/*
 * These methods change a DateTime's Kind through DateTime.SpecifyKind without converting it: the
 * ticks stay the same, so 12:00 Local passed to ToUtc reads 12:00 Utc.
 */
using System;

namespace System
{
    public static partial class Extensions
    {
        public static DateTime ToKind(this DateTime value, DateTimeKind kind) => DateTime.SpecifyKind(value, kind);
        public static DateTime ToUnspecified(this DateTime value) => value.ToKind(DateTimeKind.Unspecified);
        public static DateTime ToUtc(this DateTime value) => value.ToKind(DateTimeKind.Utc);
        public static DateTime ToLocal(this DateTime value) => value.ToKind(DateTimeKind.Local);
    }
}
