/*
 * Checks that AssetPanesManager tracks each asset per placement and announces every open and
 * close. It also checks that GameDataFormatter labels periods and clock times for clip tooltips.
 */
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Model;

namespace Pelberia.Tests.Editor;

public class AssetPanesAndTooltipTests
{
    [Fact]
    public void An_asset_pane_is_remembered_per_placement_until_it_closes_there()
    {
        var panes = new AssetPanesManager();
        var changed = new List<string>();
        using var _ = panes.AssetOpenedChanged.Subscribe(changed.Add);

        // The asset is opened at two placements and closed at one. The other placement stays open,
        // and each of the three calls pushes the asset id.
        panes.OpenedAt("a1", PanelPlacement.TopRight);
        panes.OpenedAt("a1", PanelPlacement.BottomLeft);
        panes.ClosedAt("a1", PanelPlacement.TopRight);

        Assert.False(panes.IsOpenedAt("a1", PanelPlacement.TopRight));
        Assert.True(panes.IsOpenedAt("a1", PanelPlacement.BottomLeft));
        Assert.Equal(["a1", "a1", "a1"], changed);
    }

    [Fact]
    public void A_clip_tooltip_names_halves_quarters_and_overtimes_by_the_period_count()
    {
        // GameQuarter holds the period number, and the clock's minutes and seconds give 07:05.
        GameData Game(uint period) => new() { GameQuarter = period, GameClock = new DateTime(1, 1, 1, 0, 7, 5, 0) };

        Assert.Equal("H2", GameDataFormatter.GamePeriod(Game(2), 2));
        // With 4 periods, period 3 is Q3 and period 5 comes after the last one, so it is OT1. With
        // 2 periods, period 2 is H2.
        Assert.Equal("Q3", GameDataFormatter.GamePeriod(Game(3), 4));
        Assert.Equal("OT1", GameDataFormatter.GamePeriod(Game(5), 4));
        Assert.Equal("07:05", GameDataFormatter.GameClock(Game(1)));
    }
}
