namespace Pelberia.Baseball.Core.ViewModels.MultiGame;

/// <summary>
/// The multi-practice screen, as the main view navigates to it.
/// </summary>
public interface IMultiPracticeViewModel : IRootViewModel
{
}
