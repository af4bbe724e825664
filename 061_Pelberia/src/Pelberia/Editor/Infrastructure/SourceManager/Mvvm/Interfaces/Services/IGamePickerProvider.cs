/*
 * Asks for a Game to be chosen, returning null when none is.
 */
using LanvaLix.Sport;
using System.Threading.Tasks;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services
{
    public interface IGamePickerProvider
    {
        Task<Game?> PickGame();
    }
}
