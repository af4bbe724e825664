using Pelberia.Common.Collections;

namespace Pelberia.Tests.Common;

public class LoadableCollectionTests
{
    // Two loads under way at once (the practice screen's start and its data source's first choice both load the
    // sessions): each clears the list before it waits, and only the newer one's items stay, once.
    [Fact]
    public async Task An_earlier_load_ending_after_a_newer_one_began_adds_nothing_beside_it()
    {
        var first = new TaskCompletionSource<IEnumerable<string>>();
        var second = new TaskCompletionSource<IEnumerable<string>>();
        var results = new Queue<TaskCompletionSource<IEnumerable<string>>>([first, second]);
        var sessions = new LoadableCollectionEx<string>();
        sessions.InitLoad(_ => results.Dequeue().Task);

        var earlier = sessions.Load(CancellationToken.None);
        var newer = sessions.Load(CancellationToken.None);
        second.SetResult(["Bullpen", "Sim game"]);
        first.SetResult(["Bullpen", "Sim game"]);
        await Task.WhenAll(earlier, newer);

        Assert.Equal(["Bullpen", "Sim game"], sessions);
    }

    // A new league picked while the last one's seasons still load (LoadWhen starts a load, which cancels the one
    // before): the cancelled load ending first leaves the list loading until the newer one has ended.
    [Fact]
    public async Task A_cancelled_load_ending_before_the_newer_one_leaves_the_list_loading()
    {
        var first = new TaskCompletionSource<IEnumerable<string>>();
        var second = new TaskCompletionSource<IEnumerable<string>>();
        var results = new Queue<TaskCompletionSource<IEnumerable<string>>>([first, second]);
        var seasons = new LoadableCollectionEx<string>();
        seasons.InitLoad(_ => results.Dequeue().Task);

        var cancelled = seasons.Load();
        var newer = seasons.Load();
        first.SetResult(["2023"]);
        await cancelled;

        Assert.True(seasons.IsLoading);
        second.SetResult(["2024"]);
        await newer;
        Assert.False(seasons.IsLoading);
    }
}
