namespace Pelberia.Baseball.Core.ViewModels;

/// <summary>
/// The view model factory of the multi-game screens.
/// </summary>
public interface IMultiGameViewModelFactory : IViewModelFactory
{
}
