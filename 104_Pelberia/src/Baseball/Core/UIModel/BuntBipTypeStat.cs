/*
 * Builds and maintains the rows of a bunt ball-in-play table: one Overall row, one row per bunt
 * hit trajectory seen on non-sacrifice at-bats, and one row per sacrifice result seen.
 * CreateOrUpdate rebuilds the reactive list of rows from the events and reuses row objects whose
 * category is still present. Each row filters events through Where, which combines the trajectory
 * and result matchers. UpdateState then counts the row's matching pitches against a group total
 * shared by every row and stores the ratio in PCT.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.DataPanel.BasicStats;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.UIModel;
using Pelberia.Baseball.UIModel.UIModel;

namespace Pelberia.Baseball.Core.UIModel;

public class BuntBipTypeStat : StatsBase
{
    /// <summary>
    /// Denominator for PCT: the last-pitch events of at-bats with a bunt trajectory that pass the
    /// base filter, whatever the row's own category. Each UpdateState call clears and refills it.
    /// </summary>
    private readonly List<IMultiGameAtBatEvent> _totalInGroup = [];

    public static void CreateOrUpdate(
        IReactiveList<BuntBipTypeStat> stats,
        IEnumerable<IAtBatEventEx> items)
    {
        // A null sequence is treated as empty, which still yields the Overall row on its
        // own.
        items ??= [];

        // Create List of all types related to getting to ball in play
        var (bipTypes, bipResults) =
            (items.Where(p => FromHitTrajectory(p.AtBatEvent.AtBat.HitTrajectory) != BasicStatsReportRows.BuntBipType.None &&
                               !IsSacrifice(p.AtBatEvent.AtBat.Result))
                .Select(p => new OrderType
                {
                    Type = FromHitTrajectory(p.AtBatEvent.AtBat.HitTrajectory), Order = 20_000
                })
                .DistinctBy(t => (int)t.Type),
            items.Where(p => FromHitTrajectory(p.AtBatEvent.AtBat.HitTrajectory) != BasicStatsReportRows.BuntBipType.None &&
                              IsSacrifice(p.AtBatEvent.AtBat.Result))
                .Select(p => new OrderType
                {
                    Type = FromBipResult(p.AtBatEvent.AtBat.Result), Order = 1_000
                })
                .DistinctBy(t => (int)t.Type));
        // Trajectory rows come first and sacrifice rows are appended after them.
        var a = bipTypes.ToList();
        a.AddRange(bipResults);
        // Overall goes to index 0, so the order is Overall, trajectory rows, sacrifice rows. For
        // example, non-sacrifice Bunt and BuntPopup events plus one sacrifice bunt give four rows
        // with orders 30000, 20000, 20000 and 1000.
        a.Insert(0, new OrderType { Type = BasicStatsReportRows.BuntBipType.Overall, Order = 30_000 });

        // The existing rows are copied before the list is cleared. A category that is still
        // present keeps its object, with its earlier Order and values, and a category no longer
        // present is dropped.
        var current = stats.ToArray();
        stats.Clear();
        foreach (var t in a)
        {
            // A row is matched by category alone. A new row gets the Order chosen above.
            var stat = current.FirstOrDefault(v => v.BuntBipType == t.Type) ??
                       new BuntBipTypeStat { BuntBipType = t.Type, Order = t.Order };
            stats.Add(stat);
        }
    }

    private static bool IsSacrifice(AtBatResult atBatResult) =>
        atBatResult is AtBatResult.SacrificeBunt or AtBatResult.SacrificeBuntDoublePlay;

    /// <summary>
    /// The sacrifice rows carry the numbers of the matching at-bat results.
    /// </summary>
    private static BasicStatsReportRows.BuntBipType FromBipResult(AtBatResult atBatResult)
    {
        // The result's number becomes the row value through a cast, so this relies on the two
        // enums sharing numbers for the sacrifice results.
        return IsSacrifice(atBatResult) ? (BasicStatsReportRows.BuntBipType)(int)atBatResult : BasicStatsReportRows.BuntBipType.None;
    }

    /// <summary>
    /// The bunt types carry the numbers of the bunt hit trajectories; other trajectories map to
    /// None, and items with None get no row.
    /// </summary>
    private static BasicStatsReportRows.BuntBipType FromHitTrajectory(HitTrajectory hitTrajectory)
    {
        // This range test relies on enum order: every trajectory numbered from Bunt to BuntPopup
        // inclusive counts as a bunt.
        return hitTrajectory is >= HitTrajectory.Bunt and <= HitTrajectory.BuntPopup
            ? (BasicStatsReportRows.BuntBipType)(int)hitTrajectory
            : BasicStatsReportRows.BuntBipType.None;
    }

    private static bool MatchBipType(HitTrajectory bipType, BasicStatsReportRows.BuntBipType bst)
    {
        var type = FromHitTrajectory(bipType);
        // The None row accepts nothing. Overall and the sacrifice rows accept any bunt trajectory,
        // and a trajectory row accepts only its own trajectory.
        return bst switch
        {
            BasicStatsReportRows.BuntBipType.None => false,
            BasicStatsReportRows.BuntBipType.Overall or BasicStatsReportRows.BuntBipType.SacrificeBunt
                or BasicStatsReportRows.BuntBipType.SacrificeBuntDoublePlay or BasicStatsReportRows.BuntBipType.BuntSacrifice =>
                type != BasicStatsReportRows.BuntBipType.None,
            _ => type == bst
        };
    }

    /// <summary>
    /// Categories not listed here, the trajectory ones included, accept only results that are not
    /// sacrifices, so sacrifice bunts are counted only under the sacrifice rows and Overall.
    /// </summary>
    private static bool MatchBipResult(AtBatResult bipResult, BasicStatsReportRows.BuntBipType bst)
    {
        return bst switch
        {
            BasicStatsReportRows.BuntBipType.Overall => true,
            BasicStatsReportRows.BuntBipType.SacrificeBunt or BasicStatsReportRows.BuntBipType.SacrificeBuntDoublePlay => FromBipResult(bipResult) == bst,
            BasicStatsReportRows.BuntBipType.BuntSacrifice => IsSacrifice(bipResult),
            _ => !IsSacrifice(bipResult)
        };
    }

    public BasicStatsReportRows.BuntBipType BuntBipType { get; set; }

    public double PCT
    {
        get => Get<double>();
        // Both property names are raised, so bindings to the formatted text refresh whenever the
        // value changes.
        set => Set(value, nameof(PCT), nameof(PCTFmt));
    }

    public string PCTFmt => PercentageFmt(PCT);

    public override bool Where(IAtBatEventEx atBatEvent)
    {
        // A pitch counts for this row only if it passes the base filter, IsPitchPitch, both
        // category matchers and PitchStats.IsBIP.
        return base.Where(atBatEvent) && atBatEvent.IsPitchPitch() &&
               MatchBipType(atBatEvent.AtBatEvent.AtBat.HitTrajectory, BuntBipType) &&
               MatchBipResult(atBatEvent.AtBatEvent.AtBat.Result, BuntBipType) &&
               PitchStats.IsBIP(atBatEvent.AtBatEvent);
    }

    public override void UpdateState(IEnumerable<IAtBatEventEx> items)
    {
        base.UpdateState(items);

        _totalInGroup.Clear();
        // Matching against Overall takes every bunt trajectory, and IsLastPitchInAtBat keeps only
        // each at-bat's final pitch, so all rows get the same denominator.
        _totalInGroup.AddRange(
            from pitch in items
            where base.Where(pitch) &&
                  MatchBipType(pitch.AtBatEvent.AtBat.HitTrajectory, BasicStatsReportRows.BuntBipType.Overall) &&
                  pitch.AtBatEvent.IsLastPitchInAtBat
            select pitch.AtBatEvent);

        // Marks which distribution table and category this row reports.
        Table = new BasicStatsTableAndRows
        {
            Table = BasicStatsReportRows.DistributionTable.BuntBipType,
            BuntBipType = BuntBipType
        };
        var items1 = ToPitches(items, false);
        Count = items1.Count();
        var totalInGroup = _totalInGroup.Count;
        // PitchStats.BoxScore.PCT receives the row count and the group total. The PCT setter also
        // signals PCTFmt.
        PCT = PitchStats.BoxScore.PCT(Count, totalInGroup);
    }

    public override Tuple<string, string> ToLoggingString()
    {
        return new Tuple<string, string>("Bunt BIP Type Table", BuntBipType.ToString());
    }
    
    /// <summary>
    /// Pairs a row category with its sort order. It is used only while CreateOrUpdate assembles the
    /// row list.
    /// </summary>
    private class OrderType
    {
        public BasicStatsReportRows.BuntBipType Type { get; set; }

        public int Order { get; set; }
    }
}
