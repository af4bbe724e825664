/*
 * Opens the game-selection dialog and returns the picked game, or null.
 */
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using LanvaLix.Sport;

namespace Pelberia.Editor.ViewModel.Services.Dialogs;

public class GamePickerProvider : IGamePickerProvider
{
    private readonly IDialogService _dialogService;
    
    public GamePickerProvider(IDialogService dialogService)
    {
        _dialogService = dialogService;
    }

    public async Task<Game?> PickGame()
    {
        var result = await _dialogService.NavigateToAsync<GameSelectionViewModel>(false);
        // Both a null result and an unaccepted dialog give null, so a cancelled pick never yields
        // a game.
        return result?.Accepted == true ? result.PickedGame : null;
    }
}
