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

/// <summary>
/// One row of the bunt and ball-in-play type table: the share of balls in play that fall into its
/// category.
/// </summary>
public class BuntBipTypeStat : StatsBase
{
    private readonly List<IMultiGameAtBatEvent> _totalInGroup = [];

    public static void CreateOrUpdate(
        IReactiveList<BuntBipTypeStat> stats,
        IEnumerable<IAtBatEventEx> items)
    {
        // A null sequence is treated as empty, which still yields the All_Balls_In_Play row on its
        // own.
        items ??= [];

        // Create List of all types related to getting to ball in play
        var (bipTypes, bipResults) =
            (items.Where(p => FromHitTrajectory(p.AtBatEvent.AtBat.HitTrajectory) != BasicStatsReportRows.BuntBipType.NONE &&
                               p.AtBatEvent.AtBat.Result != AtBatResult.Bunt &&
                               p.AtBatEvent.AtBat.Result != AtBatResult.SacBunt)
                .Select(p => new OrderType
                {
                    Type = FromHitTrajectory(p.AtBatEvent.AtBat.HitTrajectory), Order = 20_000
                })
                .DistinctBy(t => (int)t.Type),
            items.Where(p => FromHitTrajectory(p.AtBatEvent.AtBat.HitTrajectory) != BasicStatsReportRows.BuntBipType.NONE &&
                              (p.AtBatEvent.AtBat.Result == AtBatResult.Bunt ||
                               p.AtBatEvent.AtBat.Result == AtBatResult.SacBunt))
                .Select(p => new OrderType
                {
                    Type = FromBipResult(p.AtBatEvent.AtBat.Result), Order = 1_000
                })
                .DistinctBy(t => (int)t.Type));
        // Trajectory rows come before the bunt-result rows; each group keeps the order in which
        // its first matching item appears.
        var a = bipTypes.ToList();
        a.AddRange(bipResults);
        // The overall row always goes first, whatever categories the items produce.
        a.Insert(0, new OrderType { Type = BasicStatsReportRows.BuntBipType.All_Balls_In_Play, Order = 30_000 });

        // The old rows are copied out before Clear so they can still be found and added back.
        var current = stats.ToArray();
        stats.Clear();
        foreach (var t in a)
        {
            // Existing rows are matched by BuntBipType and reused as they are, keeping their own
            // Order and state; only categories not seen before get a new row with the order from
            // the list.
            var stat = current.FirstOrDefault(v => v.BuntBipType == t.Type) ??
                       new BuntBipTypeStat { BuntBipType = t.Type, Order = t.Order };
            stats.Add(stat);
        }
    }

    [SuppressMessage("Style", "IDE0066:Convert switch statement to expression", Justification = "<Pending>")]
    private static BasicStatsReportRows.BuntBipType FromBipResult(AtBatResult atBatResult)
    {
        switch (atBatResult)
        {
            case AtBatResult.Bunt:
            case AtBatResult.SacBunt:
                return BasicStatsReportRows.BuntBipType.Bips;
            default:
                return BasicStatsReportRows.BuntBipType.NONE;
        }
    }

    /// <summary>
    /// Trajectories not named here map to NONE, and items with NONE get no row.
    /// </summary>
    private static BasicStatsReportRows.BuntBipType FromHitTrajectory(HitTrajectory hitTrajectory)
    {
        return hitTrajectory switch
        {
            HitTrajectory.Bunt or HitTrajectory.Bunt_missed => BasicStatsReportRows.BuntBipType.Bunt,
            HitTrajectory.Ball_is_on_the_ground => BasicStatsReportRows.BuntBipType.OnGround,
            HitTrajectory.Ball_ls_in_the_air => BasicStatsReportRows.BuntBipType.InAir,
            HitTrajectory.Ball_is_flying => BasicStatsReportRows.BuntBipType.Flying,
            HitTrajectory.Comb_OnGround_InAir => BasicStatsReportRows.BuntBipType.Comb,
            _ => BasicStatsReportRows.BuntBipType.NONE
        };
    }

    private static bool MatchBipType(HitTrajectory bipType, BasicStatsReportRows.BuntBipType bst)
    {
        return bst switch
        {
            BasicStatsReportRows.BuntBipType.NONE => false,
            BasicStatsReportRows.BuntBipType.All_Balls_In_Play => bipType is HitTrajectory.Bunt or HitTrajectory.Ball_is_on_the_ground
                or HitTrajectory.Ball_ls_in_the_air or HitTrajectory.Ball_is_flying or HitTrajectory.Comb_OnGround_InAir,
            BasicStatsReportRows.BuntBipType.Bips or BasicStatsReportRows.BuntBipType.SacBips or BasicStatsReportRows.BuntBipType.AllBips =>
                bipType is HitTrajectory.Bunt or HitTrajectory.Ball_is_on_the_ground
                    or HitTrajectory.Ball_ls_in_the_air or HitTrajectory.Ball_is_flying or HitTrajectory.Comb_OnGround_InAir,
            BasicStatsReportRows.BuntBipType.Bunt =>
                bipType is HitTrajectory.Bunt,
            BasicStatsReportRows.BuntBipType.OnGround => bipType is HitTrajectory.Ball_is_on_the_ground,
            BasicStatsReportRows.BuntBipType.InAir => bipType is HitTrajectory.Ball_ls_in_the_air,
            BasicStatsReportRows.BuntBipType.Flying => bipType is HitTrajectory.Ball_is_flying,
            BasicStatsReportRows.BuntBipType.Comb => bipType is HitTrajectory.Comb_OnGround_InAir,
            _ => false
        };
    }

    /// <summary>
    /// Categories not listed here, the trajectory ones included, accept only results that are
    /// neither Bunt nor SacBunt, so bunts are counted only under the bunt-result rows and
    /// All_Balls_In_Play.
    /// </summary>
    private static bool MatchBipResult(AtBatResult bipResult, BasicStatsReportRows.BuntBipType bst)
    {
        return bst switch
        {
            BasicStatsReportRows.BuntBipType.All_Balls_In_Play => true,
            BasicStatsReportRows.BuntBipType.Bips => bipResult is AtBatResult.Bunt,
            BasicStatsReportRows.BuntBipType.AllBips => bipResult is AtBatResult.Bunt or AtBatResult.SacBunt,
            BasicStatsReportRows.BuntBipType.SacBips => bipResult is AtBatResult.SacBunt,
            _ => bipResult != AtBatResult.Bunt && bipResult != AtBatResult.SacBunt
        };
    }

    public BasicStatsReportRows.BuntBipType BuntBipType { get; set; }

    public double PCT
    {
        get => Get<double>();
        // Listing PCTFmt as dependent keeps the formatted text in step with PCT.
        set => Set(value, dependent: [nameof(PCTFmt)]);
    }

    public string PCTFmt => PercentageFmt(PCT);

    /// <summary>
    /// A pitch belongs to this row only if the base filter, the pitch check, both the trajectory
    /// and the result matches, and the ball-in-play check all pass.
    /// </summary>
    public override bool Where(IAtBatEventEx atBatEvent)
    {
        return base.Where(atBatEvent) && atBatEvent.IsPitchPitch() &&
               MatchBipType(atBatEvent.AtBatEvent.AtBat.HitTrajectory, BuntBipType) &&
               MatchBipResult(atBatEvent.AtBatEvent.AtBat.Result, BuntBipType) &&
               PitchStats.IsBIP(atBatEvent.AtBatEvent);
    }

    public override void UpdateState(IEnumerable<IAtBatEventEx> items)
    {
        base.UpdateState(items);

        _totalInGroup.Clear();
        // The denominator counts only the last pitch of each at-bat with an in-play trajectory,
        // using the base filter and not this row's category, so every row in the table shares one
        // total.
        _totalInGroup.AddRange(
            from pitch in items
            where base.Where(pitch) &&
                  MatchBipType(pitch.AtBatEvent.AtBat.HitTrajectory, BasicStatsReportRows.BuntBipType.All_Balls_In_Play) &&
                  pitch.AtBatEvent.IsLastPitchInAtBat
            select pitch.AtBatEvent);

        // Table is rebuilt on every refresh from this row's BuntBipType, so a reused row picks up
        // its current category rather than keeping an older one.
        Table = new BasicStatsTableAndRows
        {
            Table = BasicStatsReportRows.DistributionTable.Type,
            BuntBipType = BuntBipType
        };
        var items1 = ToPitches(items, useAb: false);
        Count = items1.Count();
        var totalInGroup = _totalInGroup.Count;
        // Count is this row's matching pitches and the total is the group's balls in play; for
        // example 3 of 12 gives a quarter.
        PCT = PitchStats.BoxScore.PCT(Count, totalInGroup);
    }

    public override Tuple<string, string> ToLoggingString()
    {
        return new Tuple<string, string>("Bunt BIP Type Table", BuntBipType.ToString());
    }
    
    private class OrderType
    {
        public BasicStatsReportRows.BuntBipType Type { get; set; }

        public int Order { get; set; }
    }
}
