/*
 * Formats byte counts with 1024-based units and picks the smallest disk-space threshold that the
 * free space falls short of. The formatter shifts the count down to one unit below the target and
 * divides by 1024 at the end to keep fractions, with fewer decimals for smaller units.
 * CreateLimitMarker pairs a threshold with its formatted text.
 */
using System.ComponentModel;
using DynamicData.Kernel;

namespace Pelberia.Editor.Infrastructure.Utilities;

public static class DiskSpaceUtilities
{
    public const ulong Bytes = 1;
    public const ulong KB = 1024 * Bytes;
    public const ulong MB = 1024 * KB;
    public const ulong GB = 1024 * MB;
    public const ulong TB = 1024 * GB;

    /// <summary>
    /// Returns that human readable version from the disk space in bytes
    /// </summary>
    /// <param name="diskSpaceInBytes">The disk space in bytes</param>
    public static string GetHumanReadableBytesDescription(ulong diskSpaceInBytes)
    {
        // PB and EB stay local; the shifts below use the matching powers of two, 2^40 and 2^50.
        const ulong PB = 1024 * TB;
        const ulong EB = 1024 * PB;

        string unit;
        double size;
        string format = "0.###";
        if (diskSpaceInBytes >= EB)
        {
            unit = "EB";
            size = diskSpaceInBytes >> 50;
        }
        else if (diskSpaceInBytes >= PB)
        {
            unit = "PB";
            size = diskSpaceInBytes >> 40;
        }
        else if (diskSpaceInBytes >= TB)
        {
            unit = "TB";
            size = diskSpaceInBytes >> 30;
        }
        else if (diskSpaceInBytes >= GB)
        {
            format = "0.##";
            unit = "GB";
            size = diskSpaceInBytes >> 20;
        }
        else if (diskSpaceInBytes >= MB)
        {
            format = "0.#";
            unit = "MB";
            // Example: 1,572,864 bytes is at least MB, so size is 1,572,864 >> 10 = 1536, then
            // 1536 / 1024 = 1.5 and the result is "1.5 MB".
            size = diskSpaceInBytes >> 10;
        }
        else if (diskSpaceInBytes >= KB)
        {
            format = "0";
            unit = "KB";
            // KB values keep the full byte count, so 2048 bytes gives 2048 / 1024 = 2 and "2 KB".
            size = diskSpaceInBytes;
        }
        else
        {
            // Below 1024 bytes the plain count is returned with a B suffix, e.g. 500 gives "500
            // B".
            return diskSpaceInBytes.ToString("0 B");
        }

        size /= 1024;
        return size.ToString(format) + " " + unit;
    }

    /// <summary>
    /// Sorts markers by RequiredSpace and takes the first that exceeds the free space. Example:
    /// markers of 1 GB and 5 GB with 3 GB free give the 5 GB marker; with 10 GB free,
    /// FirstOrDefault yields null before the conversion.
    /// </summary>
    public static Optional<DiskSpaceLimitMarker> TryGetLowDiskSpaceLimitMarker(ulong availableFreeSpace,
        params DiskSpaceLimitMarker[] markers)
    {
        return (Optional<DiskSpaceLimitMarker>)markers.OrderBy(x => x.RequiredSpace)
            .FirstOrDefault(x => x.RequiredSpace > availableFreeSpace);
    }

    public static DiskSpaceLimitMarker CreateLimitMarker(ulong space, int clearFilesDaysOld)
    {
        return new DiskSpaceLimitMarker(space, GetHumanReadableBytesDescription(space), clearFilesDaysOld);
    }
}

public record DiskSpaceLimitMarker(ulong RequiredSpace, string Description, int ClearFilesDaysOld);
