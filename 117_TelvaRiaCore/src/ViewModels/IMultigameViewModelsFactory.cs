/*
 * Hands out the multi-game heat map view models: the MG one and the QV one.
 */
using TelvaRia.Core.ViewModels.HeatMap;

namespace TelvaRia.Core.ViewModels
{
    public interface IMultigameViewModelsFactory
    {
        #region HeatMap
        IMGViewModel GetMGViewModel();
        IQVViewModel GetQVViewModel();
        #endregion
    }
}
