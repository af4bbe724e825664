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
}
