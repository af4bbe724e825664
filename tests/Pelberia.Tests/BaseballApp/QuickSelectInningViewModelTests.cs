/*
 * Checks that inning selection is exclusive across view models that share one game state provider:
 * selecting an inning in one view model clears the other.
 */
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels.Games.QuickSelect;
using Pelberia.Baseball.Model.Games;
using ReactiveUI;

namespace Pelberia.Tests.BaseballApp;

public class QuickSelectInningViewModelTests
{
    [Fact]
    public void Selecting_an_inning_in_the_quick_select_deselects_the_other_innings_of_the_game()
    {
        // Both view models must get this same instance; separate providers would not see each
        // other's selection.
        var state = new MessageBusGameStateProvider(new MessageBus());
        var game = new Game();
        var first = new QuickSelectInningViewModel<Game>(state) { Model = game.AddInning() };
        var second = new QuickSelectInningViewModel<Game>(state) { Model = game.AddInning() };

        first.SelectInningCommand.Execute(null);
        Assert.True(first.IsSelected);
        Assert.False(second.IsSelected);

        second.SelectInningCommand.Execute(null);
        Assert.False(first.IsSelected);
        Assert.True(second.IsSelected);
        // This is a reference check: the shared state reports the second inning object itself.
        Assert.Same(second.Model, state.QuickSelect.SelectedInning.GetCurrentOrDefault());
    }
}
