/*
 * Immutable snapshot of disk figures. It sums the editor's cache, imports and exports sizes and
 * derives ratios from them. Free and total disk space are Optional and may be missing.
 */
using DynamicData.Kernel;
using Pelberia.Editor.Infrastructure;

namespace Pelberia.Editor.ViewModel.Tools;

public record DiskUsage(
    Optional<long> FreeSpaceOnDisk,
    Optional<long> TotalSpaceOnDisk,
    long CacheSize,
    long ImportsSize,
    long ExportsSize,
    long ProtectedCacheSize,
    long ProtectedImportsSize,
    long ProtectedExportsSize)
{
    public long TotalUsedSize => CacheSize + ImportsSize + ExportsSize;
    public long TotalProtectedSize => ProtectedCacheSize + ProtectedImportsSize + ProtectedExportsSize;

    /// <summary>
    /// Has a value only when both the free and total disk sizes are present, and it is a ratio, not
    /// a percentage.
    /// </summary>
    public Optional<double> FreeSpaceRatio =>
        FreeSpaceOnDisk
            .SelectMany(free => TotalSpaceOnDisk, (free, total) => Ratio(free, total));

    /// <summary>
    /// The denominator is editor usage plus free space, not the disk total. For example, 200 used
    /// and 800 free gives 20.0. A missing free size goes to Reduce(0).
    /// </summary>
    public double EditorUsagePercentage =>
        FreeSpaceOnDisk
            .Map(free => Percentage(TotalUsedSize, TotalUsedSize + free)).Reduce(0);

    /// <summary>
    /// Measured against the same denominator as EditorUsagePercentage, TotalUsedSize plus free
    /// space.
    /// </summary>
    public double EditorProtectedUsagePercentage =>
        FreeSpaceOnDisk
            .Map(free => Percentage(TotalProtectedSize, TotalUsedSize + free)).Reduce(0);

    private static double Percentage(long portion, long whole) => 100.0 * Ratio(portion, whole);

    /// <summary>
    /// The long arguments widen to double. A whole that is near zero gives 0.0.
    /// </summary>
    private static double Ratio(double portion, double whole) => !whole.NearEquals(0.0) ? portion / whole : 0.0;
}
