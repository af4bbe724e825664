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
        // (BipResult)(-1) stands for every ball in play and must stay first; MatchBipResult and
        // UpdateState use the same value as the denominator group.
        list.Insert(0, (BipResult)(-1));
        // Safe, Out and NotHomeRun are always added even when FromBipResult never yields them, so
        // the total rows appear for an empty or null item list too.
        list.Insert(1, BipResult.Safe);
        list.Insert(2, BipResult.Out);
        list.Insert(3, BipResult.NotHomeRun);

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
                Order = v.BipResultGetCategory() + (v.IsBipResultCategory() ? 1 : 0),
                Order2 = 1000 - (int)v
            };
            stats.Add(stat);
        }
    }

    /// <summary>
    /// Maps an at-bat result to the outcome row it creates; 0 means the result gets no row of its
    /// own and is filtered out by CreateOrUpdate.
    /// </summary>
    private static BipResult FromBipResult(AtBatResult atBatResult)
    {
        var bst = atBatResult switch
        {
            AtBatResult.Fly => BipResult.Fly,
            AtBatResult.InfieldSingle or AtBatResult.SingleFly or AtBatResult.Single or AtBatResult.GroundBallInfieldSingle
                or AtBatResult.SingleFlyN or AtBatResult.InfieldSingleFB or AtBatResult.SingleFlyFB
                or AtBatResult.SingleFlyFrontLeft or AtBatResult.SingleFlyFrontRight => BipResult.Single,
            AtBatResult.PopFly or AtBatResult.SacrificePop => BipResult.Popup,
            AtBatResult.GroundBall => BipResult.Ground,
            AtBatResult.LineDrive => BipResult.Line,
            AtBatResult.HomeRun or AtBatResult.FlyHomerun => BipResult.HomeRun,
            AtBatResult.GroundBallMisplayed => BipResult.Misplayed,
            AtBatResult.LineDriveMisplayed => BipResult.LinedMisplayed,
            AtBatResult.PopFlyMisplayed => BipResult.PopUpMisplayed,
            AtBatResult.SingleFlyHolder => BipResult.SingleHolder,
            AtBatResult.GroundBallBuntSafety or AtBatResult.LineDriveBuntSafety or AtBatResult.BuntSafety => BipResult.SafetyBunt,
            _ => 0,
        };
        return bst;
    }

    /// <summary>
    /// The matching sets here are wider than FromBipResult's: Fly also takes SacrificeFly and
    /// Ground also takes GroundBallAssist, so a row may count results that would not create it.
    /// </summary>
    static bool MatchBipResult(AtBatResult bipResult, BipResult bst)
    {
        {
            {

                switch (bst)
                {
                    // The all-balls-in-play set; any result not listed falls through to break and
                    // returns false.
                    case (BipResult)(-1):
                        switch (bipResult)
                        {
                            case AtBatResult.InfieldSingle:
                            case AtBatResult.Double:
                            case AtBatResult.GroundBallOverRunning:
                            case AtBatResult.Triple:
                            case AtBatResult.Error:
                            case AtBatResult.SingleFly:
                            case AtBatResult.Fly:
                            case AtBatResult.Single:
                            case AtBatResult.PopFly:
                            case AtBatResult.SacrificePop:
                            case AtBatResult.GroundBall:
                            case AtBatResult.LineDrive:
                            case AtBatResult.GroundBallInfieldSingle:
                            case AtBatResult.GroundBallDouble:
                            case AtBatResult.SingleFlyN:
                            case AtBatResult.GroundBallBuntSafety:
                            case AtBatResult.GroundBallTriple:
                            case AtBatResult.SacrificeFly:
                            case AtBatResult.HomeRun:
                            case AtBatResult.FlyHomerun:
                            case AtBatResult.InfieldSingleFB:
                            case AtBatResult.LineDriveBuntSafety:
                            case AtBatResult.DoubleRBI:
                            case AtBatResult.TripleRBI:
                            case AtBatResult.SingleFlyFB:
                            case AtBatResult.GroundBallMisplayed:
                            case AtBatResult.SingleFlyFrontLeft:
                            case AtBatResult.LineDriveMisplayed:
                            case AtBatResult.SingleFlyFrontRight:
                            case AtBatResult.PopFlyMisplayed:
                            case AtBatResult.SingleFlyHolder:
                            case AtBatResult.BuntSafety:
                                return true;
                        }
                        // Leaving the inner switch without a match ends at the final return false.
                        break;
                    case BipResult.Assist:
                        return bipResult == AtBatResult.Assist;
                    case BipResult.Safe:
                        return PitchStats.IsSafe(bipResult);
                    case BipResult.Out:
                        return PitchStats.IsOut(bipResult);
                    case BipResult.NotHomeRun:
                        return bipResult is (AtBatResult.DoubleRBI or AtBatResult.GroundBallTriple or AtBatResult.GroundBallDouble or AtBatResult.TripleRBI or AtBatResult.Double or AtBatResult.Triple or AtBatResult.Error);
                    case BipResult.Ground:
                        return bipResult is (AtBatResult.GroundBall or AtBatResult.GroundBallAssist);
                    case BipResult.Fly:
                        return bipResult is (AtBatResult.Fly or AtBatResult.SacrificeFly);
                    case BipResult.Single:
                        return bipResult is (AtBatResult.Single or AtBatResult.InfieldSingle or AtBatResult.SingleFly or AtBatResult.GroundBallInfieldSingle
                            or AtBatResult.SingleFlyN or AtBatResult.InfieldSingleFB or AtBatResult.SingleFlyFB
                            or AtBatResult.SingleFlyFrontLeft or AtBatResult.SingleFlyFrontRight);
                    case BipResult.Line:
                        return bipResult == AtBatResult.LineDrive;
                    case BipResult.Popup:
                        return bipResult == AtBatResult.SacrificePop;
                    case BipResult.HomeRun:
                        return ModelExtensions.IsHomeRun(bipResult);
                    case BipResult.SacrificeFlyDeep:
                        return bipResult == AtBatResult.SacrificeFlyDeep;
                    case BipResult.Misplayed:
                        return bipResult == AtBatResult.GroundBallMisplayed;
                    case BipResult.LinedMisplayed:
                        return bipResult == AtBatResult.LineDriveMisplayed;
                    case BipResult.PopUpMisplayed:
                        return bipResult == AtBatResult.PopFlyMisplayed;
                    case BipResult.LineOverRunning:
                        return bipResult == AtBatResult.LineDriveOverRunning;
                    case BipResult.SingleHolder:
                        return bipResult == AtBatResult.SingleFlyHolder;
                    case BipResult.SafetyBunt:
                        return bipResult is (AtBatResult.BuntSafety or AtBatResult.GroundBallBuntSafety or AtBatResult.LineDriveBuntSafety);
                    case BipResult.GroundOverRunning:
                        return bipResult == AtBatResult.GroundBallOverRunning;
                }
            }
        }

        return false;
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
                && MatchBipResult(pitch.AtBatEvent.AtBat.Result, (BipResult)(-1))
                && pitch.AtBatEvent.IsLastPitchInAtBat)
            .Select(p => p.AtBatEvent));

        Table = new BasicStatsTableAndRows { Table = DistributionTable.TableBipResult, BipResult = BipResult };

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
