using System.Windows.Input;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Tests.Baseball;
using ReactiveUI;

namespace Pelberia.Tests.BaseballViewModels;

// The leg kick screen of the data filter edits the leg kick filter of the data filter it is shown
// for, and its reset clears the leg kicks picked there.
public class PitcherLegKickDataFilterViewModelTests
{
    [Fact]
    public void Reset_on_the_leg_kick_screen_clears_the_leg_kicks_picked_in_the_shown_filter()
    {
        var vm = new PitcherLegKickDataFilterViewModel(new MessageBusDataFilterStateProvider(new MessageBus()));
        var filter = Pelberia.Tests.BaseballApp.RangeDataFilterViewModelTests.NewFilter();
        vm.Model = filter;
        Assert.Same(filter.PitcherLegKickFilter, vm.Filter);

        var legKick = filter.PitcherLegKickFilter.AddFacet(PitcherLegKick.LegKick);
        legKick.IsSelected = true;
        Assert.True(vm.ResetCommand.CanExecute(null));

        vm.ResetCommand.Execute(null);

        Assert.False(legKick.IsSelected);
    }
}
