#region

using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.DataPanel.BasicStats;
using static Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.UIModel;
using Pelberia.Baseball.UIModel.UIModel;

#endregion

namespace Pelberia.Baseball.Core.UIModel;

/// <summary>
/// One row of the ball-in-play outcome table; Count is the number of last pitches matching
/// BipResult and PCT is that count as a share of all balls in play in the group.
/// </summary>
public class BipResultStat : StatsBase
{
    private readonly List<IMultiGameAtBatEvent> _totalInGroup = new();

    public static void CreateOrUpdate(IReactiveList<BipResultStat> stats, IEnumerable<IAtBatEventEx> items)
    {
        items ??= ([]);
        var list = items.Where(p => FromBipResult(p.AtBatEvent.AtBat.Result) != 0).Select(p => FromBipResult(p.AtBatEvent.AtBat.Result)).Distinct().ToList();
        // Overall stands for every ball in play and must stay first; MatchBipResult and
        // UpdateState use the same value as the denominator group.
        list.Insert(0, BipResult.Overall);
        // The safe and out total rows are always added even when no result yields them, so they
        // appear for an empty or null item list too.
        list.Insert(1, BipResult.BipSafe);
        list.Insert(2, BipResult.BipOut);

        // Existing rows are copied out before clearing so a row whose BipResult is still listed is
        // reused rather than rebuilt; rows no longer listed are dropped.
        var statsArray = stats.ToArray();
        stats.Clear();

        foreach (var v in list)
        {
            // Order groups rows by category with the category row itself sorting one after its
            // members; Order2 puts larger enum values first, e.g. value 5 gives 995.
            var stat = statsArray.FirstOrDefault(v2 => v2.BipResult == v) ?? new BipResultStat
            {
                BipResult = v,
                Order = BipResultGetCategory(v) + (IsBipResultCategory(v) ? 1 : 0),
                Order2 = 1000 - (int)v
            };
            stats.Add(stat);
        }
    }

    /// <summary>
    /// Maps an at-bat result to the outcome row it creates: the rows carry the numbers of the
    /// at-bat results that put the ball in play safely or for an out; 0 means the result gets no
    /// row of its own and is filtered out by CreateOrUpdate.
    /// </summary>
    private static BipResult FromBipResult(AtBatResult atBatResult)
    {
        var bst = (BipResult)(int)atBatResult;
        return atBatResult <= AtBatResult.BuntLinedIntoDoublePlay && (IsSafe(bst) || IsOut(bst)) ? bst : 0;
    }

    /// <summary>
    /// The total rows take every ball in play (Overall), or every safe or out one.
    /// </summary>
    static bool MatchBipResult(AtBatResult bipResult, BipResult bst)
    {
        var result = FromBipResult(bipResult);
        return bst switch
        {
            BipResult.Overall => result != 0,
            BipResult.BipSafe => IsSafe(result),
            BipResult.BipOut or BipResult.Out => IsOut(result),
            _ => result != 0 && result == bst
        };
    }

    /// <summary>
    /// A pitch counts for this row only if it is the last pitch of its at-bat, so each at-bat is
    /// counted once.
    /// </summary>
    public override bool Where(IAtBatEventEx atBatEvent)
    {
        return base.Where(atBatEvent)
               && atBatEvent.IsPitchPitch()
               && MatchBipResult(atBatEvent.AtBatEvent.AtBat.Result, BipResult)
               && atBatEvent.AtBatEvent.IsLastPitchInAtBat;
    }

    public override void UpdateState(IEnumerable<IAtBatEventEx> items)
    {
        base.UpdateState(items);
        // Cleared before refilling so a repeated UpdateState does not accumulate the denominator
        // from earlier calls.
        _totalInGroup.Clear();
        // The denominator uses the base filter and the all-balls-in-play set rather than this
        // row's BipResult, so every row shares one total.
        _totalInGroup.AddRange(items.Where(pitch =>
                base.Where(pitch)
                && MatchBipResult(pitch.AtBatEvent.AtBat.Result, BipResult.Overall)
                && pitch.AtBatEvent.IsLastPitchInAtBat)
            .Select(p => p.AtBatEvent));

        Table = new BasicStatsTableAndRows { Table = DistributionTable.BipResult, BipResult = BipResult };

        // Count is taken from ToPitches while the denominator comes from _totalInGroup; the share
        // is Count over all balls in play, e.g. 12 of 48 gives 25%.
        var pitches = ToPitches(items, false);
        var total = pitches.Count();
        Count = total;

        var groupTotal = _totalInGroup.Count();

        PCT = PitchStats.BoxScore.PCT(total, groupTotal);
    }

    public BipResult BipResult { get; set; }

    /// <summary>
    /// Setting PCT also raises a change for PCTFmt, which is computed from it.
    /// </summary>
    public double PCT { get => Get<double>(); set => Set(value, nameof(PCT), new[] { nameof(PCTFmt) }); }
    public string PCTFmt => PercentageFmt(PCT);

    public override Tuple<string, string> ToLoggingString()
    {
        return new Tuple<string, string>("BIP Result Table", BipResult.ToString());
    }
}
