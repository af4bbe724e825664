/*
 * Loads multi-game shot data asynchronously from input settings into a loader result.
 */
namespace TelvaRia.Model.Services
{
    using System.Threading.Tasks;
    using Pelberia.HeatMap.Model;

    public interface IHeatMapService
    {
        Task<MultiGameShotsLoaderResult> LoadMulitGameData(MultiGameShotsLoaderInputSettings input);
    }
}
