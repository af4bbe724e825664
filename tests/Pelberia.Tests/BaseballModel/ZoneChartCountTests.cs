using System.Reflection;
using System.Runtime.CompilerServices;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Tests.Baseball;

namespace Pelberia.Tests.BaseballModel;

// The multi-game zone chart groups the pitches that have a position by the zone cell they cross,
// counts each cell's visible pitches, and recounts them after a filter hides some.
public class ZoneChartCountTests
{
    private static AtBatEventEx Pitch(bool hasPosition, double x, double y)
    {
        var pitch = AtBatEventEx.Create(FakeOf.Create<IMultiGameAtBatEvent>(
        ("AtBatEventType", AtBatEventType.Pitch), ("HasPosition", hasPosition), ("PositionX", x), ("PositionY", y)));
        pitch.IsVisible = true;
        return pitch;
    }

    private static ZoneChartViewModel Zone()
    {
        var parent = (ZoneSprayVisualizationViewModelBase)RuntimeHelpers.GetUninitializedObject(typeof(MultiGameVisualizationViewModel));
        GC.SuppressFinalize(parent);
        var settings = FakeOf.Create<IChartsSettingsService>(("PitchChartBrushSet", new BrushSet("b", [])));
        return (ZoneChartViewModel)typeof(ZoneChartViewModel).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0]
            .Invoke([parent, null, settings]);
    }

    [Fact]
    public void PitchesAreGroupedByZoneCellAndRecountedAfterAFilter()
    {
        using var zone = Zone();
        var chart = new ZoneSprayChart();
        AtBatEventEx[] pitches = [Pitch(true, 1, 1), Pitch(true, 2, 2), Pitch(true, -40, -40), Pitch(false, 0, 0)];
        chart.AllPitches.AddRange(pitches);
        zone.Model = chart;

        zone.ProcessData();

        var groups = zone.Items.OrderByDescending(g => g.VisiblePitchesCount).ToList();
        Assert.Equal([2, 1], groups.Select(g => g.VisiblePitchesCount));
        Assert.Equal(pitches[..2], groups[0].Pitches);
        Assert.Same(groups[0], pitches[1].Group);
        Assert.Null(pitches[3].Group);

        pitches[0].IsVisible = false;
        zone.FilterApplied();

        Assert.Equal([1, 1], groups.Select(g => g.VisiblePitchesCount));
    }

    // A chart whose pitches were loaded before (its screen's view made again on coming back to it)
    // shows them as soon as the zone chart is given it.
    [Fact]
    public void AChartGivenWithItsPitchesShowsThemAtOnce()
    {
        using var zone = Zone();
        var chart = new ZoneSprayChart();
        chart.AllPitches.AddRange([Pitch(true, 1, 1), Pitch(true, -40, -40)]);

        zone.Model = chart;

        Assert.Equal(2, zone.Items.Sum(g => g.VisiblePitchesCount));
    }
}
