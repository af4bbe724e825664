namespace Pelberia.Baseball.Core.ViewModels;

/// <summary>
/// The view model factory of the multi-practice screens.
/// </summary>
public interface IMultiPracticeViewModelFactory : IViewModelFactory
{
}
