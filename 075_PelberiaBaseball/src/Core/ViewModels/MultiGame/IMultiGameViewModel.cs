namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

/// <summary>
/// The multi-game screen, as the main view navigates to it.
/// </summary>
public interface IMultiGameViewModel : IRootViewModel
{
}
