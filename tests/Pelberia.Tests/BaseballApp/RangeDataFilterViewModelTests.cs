using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Tests.Baseball;
using ReactiveUI;

namespace Pelberia.Tests.BaseballApp;

// A range filter screen (here the score ranges) can be applied only while the ranges of the filter
// it currently shows are valid; switching to another filter follows that filter's ranges.
public class RangeDataFilterViewModelTests
{
    // A data filter over the division constants its league facets look up; the leg kick tests take it too.
    internal static DataFilter NewFilter() => new(FakeOf.Create<IDbConstantsService>(
        new[] { "AmericanLeagueEast", "AmericanLeagueCentral", "AmericanLeagueWest", "NationalLeagueEast", "NationalLeagueCentral", "NationalLeagueWest", "NpbCnt", "NpbPac" }
            .Select((name, i) => (name, (object?)new Division(new EntityId($"64e7000000000000000001{i:00}", (uint)i + 1), name, name, null!)))
            .ToArray()));

    [Fact]
    public void The_score_filter_screen_is_valid_only_while_the_ranges_of_its_current_filter_are()
    {
        var vm = new ScoreDataFilterViewModel(new MessageBusDataFilterStateProvider(new MessageBus()));
        var edited = NewFilter();
        vm.Model = edited;
        Assert.True(vm.IsValid);

        edited.ScoreFilter.Ranges.IsValidRanges = false;
        Assert.False(vm.IsValid);

        vm.Model = NewFilter();
        Assert.True(vm.IsValid);
    }

    // A range added while editing spans the whole score range until it is narrowed: the screen shows its range
    // error and keeps Apply off; removing that range clears the error.
    [Fact]
    public void An_added_range_spanning_the_whole_score_range_shows_the_range_error()
    {
        var vm = new ScoreDataFilterViewModel(new MessageBusDataFilterStateProvider(new MessageBus()));
        var edited = NewFilter();
        vm.Model = edited;
        edited.ScoreFilter.BeginEdit();
        while (edited.ScoreFilter.Ranges.AllFacets.Count() < 2)
            vm.AddRangeCommand.Execute(null);

        Assert.False(vm.IsValid);
        Assert.False(vm.ApplyCommand.CanExecute(null));

        vm.RemoveRangeCommand.Execute(edited.ScoreFilter.Ranges.AllFacets.Last());
        Assert.True(vm.IsValid);
    }

    // The menu makes a range screen before it has a model (Pitch count here, as the batter and catcher range screens).
    [Fact]
    public void The_pitch_count_screen_is_made_before_it_has_a_model()
    {
        var vm = new PitchCountDataFilterViewModel(new MessageBusDataFilterStateProvider(new MessageBus()));
        vm.Model = NewFilter();

        Assert.True(vm.IsValid);
    }
}

// The Innings filter screen hides its range error while its custom ranges are valid.
public class InningsDataFilterViewModelTests
{
    [Fact]
    public void The_innings_filter_screen_is_valid_while_its_custom_ranges_are()
    {
        var vm = new InningsDataFilterViewModel(new MessageBusDataFilterStateProvider(new MessageBus()));
        var edited = RangeDataFilterViewModelTests.NewFilter();
        vm.Model = edited;
        Assert.True(vm.IsValid);

        edited.InningsFilter.InningCustomRanges.IsValidRanges = false;
        Assert.False(vm.IsValid);
    }
}
