/*
 * Reports storage statistics: an active flag, a byte reliability value from 0 to 255, async
 * nullable sizes for assets, image tracks and the video cache, and a pair of nullable disk space
 * figures.
 */
using System;
using System.Threading.Tasks;

namespace Pelberia.Editor.Services.Interfaces
{
    public interface IHyperStoreStatsProvider
    {
        bool IsActive { get; }
        byte Reliability { get; }


        Task<ulong?> GetAssetsFullSize();

        Task<ulong?> GetAssetsBaseSize();

        Task<ulong?> GetAssetsImageTrackSize();

        Task<ulong?> GetVideoCacheSize();

        Task<Tuple<ulong?, ulong?>> GetDiskSpaceSize();
    }
}
