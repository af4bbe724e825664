namespace Pelberia.Baseball.Core.ViewModels.Games;

/// <summary>
/// The single game screen, as the main view navigates to it.
/// </summary>
public interface IGameViewModel : IRootViewModel
{
}
