/*
 * Copies fielding counts from a consolidated report into a report line, then sets each value's
 * percentage against the overall touch count. The one static method takes the target line and the
 * source report. It writes twelve counts into each of eight batted-ball groups (Overall,
 * GroundBall, LineDrive, FlyBall, Flare, PopUp, Bunt, Other). Only when the overall touch total is
 * positive does it walk AllValues to fill in percentages. The target is changed in place and
 * handed back, so callers can use either the argument or the return value.
 */
using System;
using Pelberia.Baseball.Model.DataPanel;
using static Pelberia.Baseball.UIModel.PitchStats;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.Fielding.FieldingReportingFraction;

public static class FieldingReportBuilder
{
    /// <summary>
    /// Takes two types that share the name FieldingReportResult and differ by namespace: the first
    /// parameter is the unqualified one, and the second is fully qualified. A null source leaves
    /// the line untouched, counts and percentages included, and returns it as given. Whenever r is
    /// non-null, line is dereferenced without a null check.
    /// </summary>
    public static FieldingReportResult FillDesiFieldingReportResult(FieldingReportResult line, LanvaLix.Baseball.Consolidated.Reports.FieldingReportResult r)
    {
        if (r != null)
        {
            // The denominator for every percentage below comes from the overall row only, read
            // from the source before any copying. It equals the value written to
            // line.Overall.AllFieldingTouches.Count on the next line.
            var sum = r.Overall.AllFieldingTouches;
            line.Overall.AllFieldingTouches.Count = r.Overall.AllFieldingTouches;
            line.Overall.BIPOut.Count = r.Overall.BipOut;
            // Source and target names differ in three places in every group: BipOut feeds BIPOut,
            // BipSafe feeds BIPSafe, and AllOut feeds Out. The other nine metrics keep their
            // names.
            line.Overall.Out.Count = r.Overall.AllOut;
            line.Overall.FCOut.Count = r.Overall.FCOut;
            line.Overall.Sacrifice.Count = r.Overall.Sacrifice;
            line.Overall.DoubleOrTriplePlay.Count = r.Overall.DoubleOrTriplePlay;
            line.Overall.OtherOut.Count = r.Overall.OtherOut;
            line.Overall.BIPSafe.Count = r.Overall.BipSafe;
            line.Overall.Hits.Count = r.Overall.Hits;
            line.Overall.FCSafe.Count = r.Overall.FCSafe;
            line.Overall.FieldingErrors.Count = r.Overall.FieldingErrors;
            line.Overall.OtherSafe.Count = r.Overall.OtherSafe;


            // Each batted-ball group repeats the same twelve assignments in the same order as
            // Overall, so adding a metric means adding a line to all eight blocks.
            line.GroundBall.AllFieldingTouches.Count = r.GroundBall.AllFieldingTouches;
            line.GroundBall.BIPOut.Count = r.GroundBall.BipOut;
            line.GroundBall.Out.Count = r.GroundBall.AllOut;
            line.GroundBall.FCOut.Count = r.GroundBall.FCOut;
            line.GroundBall.Sacrifice.Count = r.GroundBall.Sacrifice;
            line.GroundBall.DoubleOrTriplePlay.Count = r.GroundBall.DoubleOrTriplePlay;
            line.GroundBall.OtherOut.Count = r.GroundBall.OtherOut;
            line.GroundBall.BIPSafe.Count = r.GroundBall.BipSafe;
            line.GroundBall.Hits.Count = r.GroundBall.Hits;
            line.GroundBall.FCSafe.Count = r.GroundBall.FCSafe;
            line.GroundBall.FieldingErrors.Count = r.GroundBall.FieldingErrors;
            line.GroundBall.OtherSafe.Count = r.GroundBall.OtherSafe;

            line.LineDrive.AllFieldingTouches.Count = r.LineDrive.AllFieldingTouches;
            line.LineDrive.BIPOut.Count = r.LineDrive.BipOut;
            line.LineDrive.Out.Count = r.LineDrive.AllOut;
            line.LineDrive.FCOut.Count = r.LineDrive.FCOut;
            line.LineDrive.Sacrifice.Count = r.LineDrive.Sacrifice;
            line.LineDrive.DoubleOrTriplePlay.Count = r.LineDrive.DoubleOrTriplePlay;
            line.LineDrive.OtherOut.Count = r.LineDrive.OtherOut;
            line.LineDrive.BIPSafe.Count = r.LineDrive.BipSafe;
            line.LineDrive.Hits.Count = r.LineDrive.Hits;
            line.LineDrive.FCSafe.Count = r.LineDrive.FCSafe;
            line.LineDrive.FieldingErrors.Count = r.LineDrive.FieldingErrors;
            line.LineDrive.OtherSafe.Count = r.LineDrive.OtherSafe;

            line.FlyBall.AllFieldingTouches.Count = r.FlyBall.AllFieldingTouches;
            line.FlyBall.BIPOut.Count = r.FlyBall.BipOut;
            line.FlyBall.Out.Count = r.FlyBall.AllOut;
            line.FlyBall.FCOut.Count = r.FlyBall.FCOut;
            line.FlyBall.Sacrifice.Count = r.FlyBall.Sacrifice;
            line.FlyBall.DoubleOrTriplePlay.Count = r.FlyBall.DoubleOrTriplePlay;
            line.FlyBall.OtherOut.Count = r.FlyBall.OtherOut;
            line.FlyBall.BIPSafe.Count = r.FlyBall.BipSafe;
            line.FlyBall.Hits.Count = r.FlyBall.Hits;
            line.FlyBall.FCSafe.Count = r.FlyBall.FCSafe;
            line.FlyBall.FieldingErrors.Count = r.FlyBall.FieldingErrors;
            line.FlyBall.OtherSafe.Count = r.FlyBall.OtherSafe;

            line.Flare.AllFieldingTouches.Count = r.Flare.AllFieldingTouches;
            line.Flare.BIPOut.Count = r.Flare.BipOut;
            line.Flare.Out.Count = r.Flare.AllOut;
            line.Flare.FCOut.Count = r.Flare.FCOut;
            line.Flare.Sacrifice.Count = r.Flare.Sacrifice;
            line.Flare.DoubleOrTriplePlay.Count = r.Flare.DoubleOrTriplePlay;
            line.Flare.OtherOut.Count = r.Flare.OtherOut;
            line.Flare.BIPSafe.Count = r.Flare.BipSafe;
            line.Flare.Hits.Count = r.Flare.Hits;
            line.Flare.FCSafe.Count = r.Flare.FCSafe;
            line.Flare.FieldingErrors.Count = r.Flare.FieldingErrors;
            line.Flare.OtherSafe.Count = r.Flare.OtherSafe;

            line.PopUp.AllFieldingTouches.Count = r.PopUp.AllFieldingTouches;
            line.PopUp.BIPOut.Count = r.PopUp.BipOut;
            line.PopUp.Out.Count = r.PopUp.AllOut;
            line.PopUp.FCOut.Count = r.PopUp.FCOut;
            line.PopUp.Sacrifice.Count = r.PopUp.Sacrifice;
            line.PopUp.DoubleOrTriplePlay.Count = r.PopUp.DoubleOrTriplePlay;
            line.PopUp.OtherOut.Count = r.PopUp.OtherOut;
            line.PopUp.BIPSafe.Count = r.PopUp.BipSafe;
            line.PopUp.Hits.Count = r.PopUp.Hits;
            line.PopUp.FCSafe.Count = r.PopUp.FCSafe;
            line.PopUp.FieldingErrors.Count = r.PopUp.FieldingErrors;
            line.PopUp.OtherSafe.Count = r.PopUp.OtherSafe;

            line.Bunt.AllFieldingTouches.Count = r.Bunt.AllFieldingTouches;
            line.Bunt.BIPOut.Count = r.Bunt.BipOut;
            line.Bunt.Out.Count = r.Bunt.AllOut;
            line.Bunt.FCOut.Count = r.Bunt.FCOut;
            line.Bunt.Sacrifice.Count = r.Bunt.Sacrifice;
            line.Bunt.DoubleOrTriplePlay.Count = r.Bunt.DoubleOrTriplePlay;
            line.Bunt.OtherOut.Count = r.Bunt.OtherOut;
            line.Bunt.BIPSafe.Count = r.Bunt.BipSafe;
            line.Bunt.Hits.Count = r.Bunt.Hits;
            line.Bunt.FCSafe.Count = r.Bunt.FCSafe;
            line.Bunt.FieldingErrors.Count = r.Bunt.FieldingErrors;
            line.Bunt.OtherSafe.Count = r.Bunt.OtherSafe;

            line.Other.AllFieldingTouches.Count = r.Other.AllFieldingTouches;
            line.Other.BIPOut.Count = r.Other.BipOut;
            line.Other.Out.Count = r.Other.AllOut;
            line.Other.FCOut.Count = r.Other.FCOut;
            line.Other.Sacrifice.Count = r.Other.Sacrifice;
            line.Other.DoubleOrTriplePlay.Count = r.Other.DoubleOrTriplePlay;
            line.Other.OtherOut.Count = r.Other.OtherOut;
            line.Other.BIPSafe.Count = r.Other.BipSafe;
            line.Other.Hits.Count = r.Other.Hits;
            line.Other.FCSafe.Count = r.Other.FCSafe;
            line.Other.FieldingErrors.Count = r.Other.FieldingErrors;
            line.Other.OtherSafe.Count = r.Other.OtherSafe;

            // With zero or negative overall touches no division happens, and every Percentage
            // keeps whatever value the line already held. A reused line can therefore carry old
            // percentages beside new counts.
            if (sum > 0)
            {
                foreach (var v in line.AllValues)
                {
                    // Every value is measured against the overall total, not against its own
                    // group's touches. For example, a ground-ball Hits count of 5 with 40 overall
                    // touches is computed as PCT(5, 40). Math.Round without a digits argument
                    // rounds to a whole number, and midpoints go to the even neighbour.
                    v.Percentage = Math.Round(BoxScore.PCT(v.Count, sum));
                }
            }
        }
        // Returns the same instance that was passed in, filled in, or unchanged when r is null.
        return line;
    }
}
