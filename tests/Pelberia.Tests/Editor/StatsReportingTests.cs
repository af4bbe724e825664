/*
 * Checks that StatsReportingService turns watched and unwatched reports into ClipWatchedEntity
 * records sent through IDataCommonCommands.ReportClipWatched. It reads back the calls that the
 * fake recorded.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Composition;
using Pelberia.Data.Entities;
using Pelberia.Editor.Infrastructure.Events.Reactive;
using Pelberia.Editor.Services.Stats;

using static Pelberia.Tests.VideoExpress.LoginViewModelTests;

namespace Pelberia.Tests.Editor;

public class StatsReportingTests
{
    [Fact]
    public async Task A_watched_clip_goes_to_the_data_layer_as_one_clip_watched_record_and_unwatched_as_zero()
    {
        var common = Fake<IDataCommonCommands>(out var calls);
        // The aggregator with only its common commands set (it holds internal members no fake can take).
        var data = (DataAggregator)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(DataAggregator));
        // Common is set by reflection because the object was made without running a constructor.
        // No other member of the aggregator is set.
        typeof(DataAggregator).GetProperty(nameof(DataAggregator.Common))!.SetValue(data, common);
        var stats = new StatsReportingService(new ReactiveEventManager(), data);

        await stats.ReportClipWatched("c1", 80);
        await stats.ReportClipUnwatched("c2");

        // Assert.Single makes each call carry exactly one entity. An unwatched clip is expected to
        // go out with 0 percent.
        var sent = calls.Where(c => c.Method == nameof(IDataCommonCommands.ReportClipWatched))
            .Select(c => Assert.Single((ClipWatchedEntity[])c.Args[0])).ToArray();
        Assert.Equal(new[] { ("c1", 80u), ("c2", 0u) }, sent.Select(e => (e.ClipId, e.WatchedPercent)));
    }
}
