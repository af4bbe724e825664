/*
 * Holds shared HLS segment safe-zone margins: one second before and four seconds after.
 */
using System;

namespace Pelberia.Asset.DownloadClient
{
    public static class Constants
    {
        public static readonly TimeSpan HlsSegmentSafeZoneBefore = TimeSpan.FromSeconds(1);
        public static readonly TimeSpan HlsSegmentSafeZoneAfter = TimeSpan.FromSeconds(4);
    }
}
