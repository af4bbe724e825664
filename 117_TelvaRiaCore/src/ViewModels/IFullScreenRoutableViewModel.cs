using ReactiveUI;

namespace Pelberia.Common;

/// <summary>
/// A routable view model whose view takes the whole window (login, landing, leaderboards, tag query
/// builder): MainViewModel.IsFullScreenContent is true while one is current.
/// </summary>
public interface IFullScreenRoutableViewModel : IRoutableViewModel
{
}
