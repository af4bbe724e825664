using System.Reactive.Subjects;
using TelvaRia.Model.Extensions;

namespace Pelberia.Tests.TelvaRia;

// The team filter shows the first of a burst of load errors and drops the rest of the burst, without
// holding up the thread that reports them.
public class ThrottleFirstTests
{
    [Fact]
    public void FirstItemPassesAndTheNextWithinTheDelayIsDropped()
    {
        var source = new Subject<int>();
        var passed = new List<int>();
        using var subscription = source.ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(passed.Add);

        source.OnNext(1);
        source.OnNext(2);

        Assert.Equal(new[] { 1 }, passed);
    }
}
