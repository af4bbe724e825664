/*
 * Builds a throwing report over fielded throws on balls in play. One ordered list of filter
 * expressions goes to the baseball service in a single call. Each aggregated entry that comes back
 * carries an Idd equal to the position of the expression that produced it, plus the keys it was
 * grouped by: trajectory, throw type, throw-to position or accuracy. FillReportModel walks the
 * report sections in a fixed order and uses small Add helpers to append one ThrowingReportLine per
 * row and sub-row, copying counts and percentages when a matching entry exists. GetPitchAssets
 * goes the other way: it turns a clicked line's Idd back into its expression and requests a paged
 * video playlist. Every lookup is by position, so the row-index constants, shiftIndexExp and the
 * order in BuildExpression must change together.
 */
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Client;
using Pelberia.Common;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Reports;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Pelberia.Baseball.Model.DataPanel.ThrowingRowGeneraL;
using ThrowingReport = Pelberia.Baseball.Model.DataPanel.ThrowingReport;
using ThrowingReportLine = Pelberia.Baseball.Model.DataPanel.ThrowingReportResult;
using ThrowingReportResult = LanvaLix.Baseball.Consolidated.Reports.ThrowingReportResult;

namespace Pelberia.Baseball.Core.Services.DataProvider.Reporting.Throwing
{
    /// <summary>
    /// Subclass of data Report that reads and then fills in the Throwing Report
    /// </summary>
    public class ThrowingReporting : DataReport<Model.DataPanel.ThrowingReport, ThrowingReportResult>, IReportMultiExpressionBuilder
    {
        /// <summary>
        /// Shared prefix of every trajectory fragment below. It narrows events to the last pitch of
        /// an at-bat and adds the shared hit-into-play condition. It is static so the instance
        /// field initializers can interpolate it, because C# field initializers may not read other
        /// instance fields but may read static ones.
        /// </summary>
        private static readonly string PitchBipExp =
            "lastpitch eq true and " + SharedExpressions.HitIntoPlay;

        /// <summary>
        /// Equal to all trajectory when pitch is bip
        /// </summary>
        private readonly string _allTrajectoryExp = $"and {PitchBipExp} and " +
            "trajectory in " +
            $"[{(int)Trajectory.FlyBall},{(int)Trajectory.GroundBall}," +
            $"{(int)Trajectory.LineDrive},{(int)Trajectory.Popup}," +
            $"{(int)Trajectory.Flare},{(int)Trajectory.BuntGroundBall}," +
            $"{(int)Trajectory.BuntLineDrive},{(int)Trajectory.BuntPopup}," +
            $"{(int)Trajectory.BuntFlyBall}]";

        /// <summary>
        /// Equal to all fly balls when pitch is bip
        /// </summary>
        private readonly string _allFlyBallExp =
            $"and {PitchBipExp} and trajectory " +
            $"in [{(int)Trajectory.LineDrive},{(int)Trajectory.FlyBall},{(int)Trajectory.Flare},{(int)Trajectory.Popup}]";

        /// <summary>
        /// Equal to fly balls plus fair pops
        /// </summary>
        private readonly string _flyBallPlusFlaryExp =
            $"and {PitchBipExp} and trajectory " +
            $"in [{(int)Trajectory.FlyBall},{(int)Trajectory.Flare}]";

        /// <summary>
        /// Equal to all Bunts when pitch is bip
        /// </summary>
        private readonly string _allBuntsExp =
            $"and {PitchBipExp} and trajectory " +
            $"in [{(int)Trajectory.BuntGroundBall},{(int)Trajectory.BuntLineDrive}," +
            $"{(int)Trajectory.BuntPopup},{(int)Trajectory.BuntFlyBall}]";

        /// <summary>
        /// Equal to any of the throw types the report has a row for
        /// </summary>
        private readonly string _throwTypeExp =
            "and fieldingthrowtype " +
            $"in [{string.Join(",", Enum.GetValues<ThrowTypeRow>().Where(t => t != ThrowTypeRow.None).Cast<int>())}]";

        /// <summary>
        /// Not Equal to any of the positions 
        /// </summary>
        private readonly string _asCutoffNoExp = "and fieldinglocation " +
            $"nin [{(int)ThrowingRowGeneraL.Location.Mound},{(int)ThrowingRowGeneraL.Location.HomePlate}," +
            $"{(int)ThrowingRowGeneraL.Location.FirstBase},{(int)ThrowingRowGeneraL.Location.SecondBase}," +
            $"{(int)ThrowingRowGeneraL.Location.ThirdBase},{(int)ThrowingRowGeneraL.Location.LeftField}," +
            $"{(int)ThrowingRowGeneraL.Location.CenterField},{(int)ThrowingRowGeneraL.Location.RightFielder}]";

        /// <summary>
        /// Any of the positions 
        /// </summary>
        private readonly string _asCutoffYesExp = "and fieldinglocation " +
            $"in [{(int)ThrowingRowGeneraL.Location.Mound},{(int)ThrowingRowGeneraL.Location.HomePlate}," +
            $"{(int)ThrowingRowGeneraL.Location.FirstBase},{(int)ThrowingRowGeneraL.Location.SecondBase}," +
            $"{(int)ThrowingRowGeneraL.Location.ThirdBase},{(int)ThrowingRowGeneraL.Location.LeftField}," +
            $"{(int)ThrowingRowGeneraL.Location.CenterField},{(int)ThrowingRowGeneraL.Location.RightFielder}]";

        /// <summary>
        /// Equal to cannot identify
        /// </summary>
        private readonly string _asCutoffCannotIdentifyExp = "and fieldinglocation " +
            $"eq {(int)ThrowingRowGeneraL.Location.CannotIdentify}";

        /// <summary>
        /// Equal to Mound
        /// </summary>
        private readonly string _asCutoffMoundExp = "and fieldinglocation " +
            $"eq {(int)ThrowingRowGeneraL.Location.Mound}";

        /// <summary>
        /// Equal to HomePlate
        /// </summary>
        private readonly string _asCutoffHomePlateExp = "and fieldinglocation " +
            $"eq {(int)ThrowingRowGeneraL.Location.HomePlate}";

        /// <summary>
        /// Equal to FirstBase
        /// </summary>
        private readonly string _asCutoffFirstBaseExp = "and fieldinglocation " +
            $"eq {(int)ThrowingRowGeneraL.Location.FirstBase}";

        /// <summary>
        /// Equal to SecondBase
        /// </summary>
        private readonly string _asCutoffSecondBaseExp = "and fieldinglocation " +
            $"eq {(int)ThrowingRowGeneraL.Location.SecondBase}";

        /// <summary>
        ///  Equal to ThirdBase
        /// </summary>
        private readonly string _asCutoffThirdBaseExp = "and fieldinglocation " +
            $"eq {(int)ThrowingRowGeneraL.Location.ThirdBase}";

        /// <summary>
        ///  Equal to LeftField
        /// </summary>
        private readonly string _asCutoffLeftFieldExp = "and fieldinglocation " +
            $"eq {(int)ThrowingRowGeneraL.Location.LeftField}";


        /// <summary>
        /// Equal to CenterField
        /// </summary>
        private readonly string _asCutoffCenterFieldExp = "and fieldinglocation " +
            $"eq {(int)ThrowingRowGeneraL.Location.CenterField}";


        /// <summary>
        /// Equal to RightField
        /// </summary>
        private readonly string _asCutoffRightFieldExp = "and fieldinglocation " +
            $"eq {(int)ThrowingRowGeneraL.Location.RightFielder}";

        /// <summary>
        /// Any Accuracy
        /// </summary>
        private readonly string _throwAccuracyExp = "and fieldingthrowaccuracies " +
            $"in [{(int)ThrowAccuracyApi.OnTarget},{(int)ThrowAccuracyApi.WideLeft}," +
            $"{(int)ThrowAccuracyApi.WideRight},{(int)ThrowAccuracyApi.High}," +
            $"{(int)ThrowAccuracyApi.Low},{(int)ThrowAccuracyApi.NotOnTarget}]";

        /// <summary>
        /// OnTarget
        /// </summary>
        private readonly string _throwAccuracyOnTargetExp = "and fieldingthrowaccuracies " +
            $"eq {(int)ThrowAccuracyApi.OnTarget}";


        /// <summary>
        /// Left, Right, High, Low, and NotOn Target 
        /// </summary>
        private readonly string _throwAccuracyOfflineExp = "and fieldingthrowaccuracies " +
            $"in [{(int)ThrowAccuracyApi.WideLeft}," +
            $"{(int)ThrowAccuracyApi.WideRight},{(int)ThrowAccuracyApi.High}," +
            $"{(int)ThrowAccuracyApi.Low},{(int)ThrowAccuracyApi.NotOnTarget}]";


        /// <summary>
        /// Left Only
        /// </summary>
        private readonly string _throwAccuracyWideLeftExp = "and fieldingthrowaccuracies " +
            $"eq {(int)ThrowAccuracyApi.WideLeft}";        

        /// <summary>
        /// Right only
        /// </summary>
        private readonly string _throwAccuracyWideRightExp = "and fieldingthrowaccuracies " +
            $"eq {(int)ThrowAccuracyApi.WideRight}";
        
        /// <summary>
        /// High Only
        /// </summary>
        private readonly string _throwAccuracyHighExp = "and fieldingthrowaccuracies " +
            $"eq {(int)ThrowAccuracyApi.High}";

        /// <summary>
        /// Low Only
        /// </summary>
        private readonly string _throwAccuracyLowExp = "and fieldingthrowaccuracies " +
            $"eq {(int)ThrowAccuracyApi.Low}";


        /// <summary>
        /// Not on target
        /// </summary>
        private readonly string _throwAccuracyNotOnTargetExp = "and fieldingthrowaccuracies " +
            $"eq {(int)ThrowAccuracyApi.NotOnTarget}";


        /// <summary>
        /// Value the lookups treat as "not split by this key". Although named for trajectory, it is
        /// also compared against ThrowType (Idd 10 and 70) and ThrowToPosition (Idd 16). An entry
        /// from an expression without the matching group clause is therefore expected to carry 0
        /// there. Example: Idd 13 groups only by throw type, so its per-type fly-ball totals are
        /// picked with Trajectory == 0.
        /// </summary>
        private const int AnyTrajectory = 0;

        #region row index

        /// <summary>
        /// Idd values are positions in the list BuildExpression returns. Positions 0 to 4 form the
        /// overall block in this order: all trajectories, the same grouped by trajectory, all fly
        /// balls, fly ball plus flare, all bunts. Every five-entry block in the report keeps that
        /// internal order, and the FillInRowOne helpers rely on it.
        /// </summary>
        private const int ThrowingRowIndexOverallIndexFirst = 0;

        /// <summary>
        /// Last index of the overall block, passed as indexRowLast. The bunt total is read at 4,
        /// fly ball plus flare at 4 - 1 = 3, and the single fly trajectories at 4 - 3 = 1.
        /// </summary>
        private const int ThrowingRowIndexOverallIndexLast = 4;

        private const int ThrowingRowIndexThrowOutByFielderIndexFirst = 5;

        private const int ThrowingRowIndexThrowOutByFielderIndexLast = 9;

        /// <summary>
        /// Position 10 is the throw-type total: all trajectories, restricted to the throw types
        /// that have a ThrowTypeRow, with no group clause. FillReportModel therefore matches its
        /// ThrowType against 0.
        /// </summary>
        private const int ThrowingRowIndexThrowTypeIndex = 10;

        /// <summary>
        /// Positions 11 to 15 are grouped by fielding throw type: 11 per type, 12 per type and
        /// trajectory, 13 fly balls, 14 fly ball plus flare and 15 bunts. Here the split by
        /// trajectory sits at first + 1, the same relative place as in the overall block, but 11
        /// already holds per-type totals rather than one total.
        /// </summary>
        private const int ThrowingRowIndexThrowTypeIndexFirst = 11;

        /// <summary>
        /// Last index of the throw-type block. The sub-sub-row helpers read 15 - 1 = 14 for fly
        /// ball plus flare and 15 - 3 = 12 for single trajectories, for both fly balls and bunts.
        /// </summary>
        private const int ThrowingRowIndexThrowTypeIndexLast = 15;

        /// <summary>
        /// Position 16 is the throw-to total, all trajectories with no group clause, so
        /// FillReportModel matches its ThrowToPosition against 0.
        /// </summary>
        private const int ThrowingRowIndexThrowToIndex = 16;

        /// <summary>
        /// Positions 17 to 21 are grouped by fielding throw-to position in the same pattern as the
        /// throw-type block: 17 per position, 18 per position and trajectory, 19 fly balls, 20 fly
        /// ball plus flare and 21 bunts.
        /// </summary>
        private const int ThrowingRowIndexThrowToIndexFirst = 17;

        /// <summary>
        /// Last index of the throw-to block. Fly ball plus flare is read at 20 and single
        /// trajectories at 18.
        /// </summary>
        private const int ThrowingRowIndexThrowToIndexLast = 21;

        /// <summary>
        /// Position 22 is the as-cutoff total. Position 23 (fielding location outside the listed
        /// positions) and position 24 (inside them) are reached as this index plus 1 and plus 2, so
        /// they have no constants of their own.
        /// </summary>
        private const int ThrowingRowIndexAsCutoffIndex = 22;

        /// <summary>
        /// First five-entry as-cutoff block, 25 to 29, built for the cannot-identify location. The
        /// later blocks follow at steps of shiftIndexExp: mound 30 to 34, home plate 35 to 39, and
        /// so on up to right field at 65 to 69.
        /// </summary>
        private const int ThrowingRowAsCutoffIndexFirst = 25;

        /// <summary>
        /// Last index of the first as-cutoff block. FillReportModel adds the running offset to it,
        /// so the ninth block ends at 29 + 8 * 5 = 69.
        /// </summary>
        private const int ThrowingRowAsCutoffIndexLast = 29;

        /// <summary>
        /// Position 70 counts throws with any of the listed accuracies, without grouping. Its
        /// ThrowType is matched against 0.
        /// </summary>
        private const int ThrowingRowIndexThrowAccuracy = 70;

        /// <summary>
        /// Positions 71 to 75 are the on-target block, in the standard five-entry order.
        /// </summary>
        private const int ReportsThrowinAccuracyOnTargetIndexFirst = 71;

        /// <summary>
        /// Last index of the on-target block. Fly ball plus flare is read at 74 and single
        /// trajectories at 72.
        /// </summary>
        private const int ReportsThrowinAccuracyOnTargetIndexLast = 75;

        /// <summary>
        /// Position 76 is the off-target total: wide left, wide right, high, low and not on target
        /// together.
        /// </summary>
        private const int ReportsThrowinAccuracyOfflineIndex = 76;

        /// <summary>
        /// First off-target block, 77 to 81, for wide left. Wide right, high, low and not on target
        /// follow in blocks of five. The last spans 97 to 101, which is also the final position in
        /// the list.
        /// </summary>
        private const int ReportsThrowinAccuracyOfflineIndexFirst = 77;

        /// <summary>
        /// Last index of the first off-target block. It is shifted by the same running offset as
        /// the first index.
        /// </summary>
        private const int ReportsThrowinAccuracyOfflineIndexLast = 81;


        #endregion row index

        /// <summary>
        /// Number of positions in every block. It is used to step from one as-cutoff or off-target
        /// block to the next. Changing it without changing BuildExpression makes every later block
        /// read the wrong entries.
        /// </summary>
        private int shiftIndexExp = 5;

        /// <summary>
        /// Passes the filter, progress reporter, service client and time zone provider to the base
        /// report. The only other state is the expression fragments and shiftIndexExp, all set by
        /// field initializers.
        /// </summary>
        public ThrowingReporting(DataFilter filter, IProgress<string> progressReporter, ISynergyClient client,
            ITimeZonesProvider timeZonesProvider) : base(filter, progressReporter, client, timeZonesProvider)
        {
        }

        /// <summary>
        /// Returns a list holding a single inner list of 102 expression strings. GetReportData and
        /// GetPitchAssets both use only that first list. The list is rebuilt from the current
        /// Filter on every call. The position of each string is the Idd the results carry, so the
        /// order below is the contract with the row-index constants.
        /// </summary>
        public List<List<string>> BuildExpression()
        {
            // Every entry starts with the filter's own expression. Each fragment begins with
            // "and", so joining with a space yields one conjunction, for example "<filter> and
            // fieldinglocation eq <location> and lastpitch eq true and ...".
            var topFilterExpresion = Filter.GetStringExpression();

            // Inserting or removing an entry shifts every later Idd. The constants, the block size
            // and the section loops in FillReportModel must then be updated together. Entries from
            // a "group" expression are told apart by the grouped fields on their Id: Trajectory,
            // ThrowType or ThrowToPosition.
            return new List<List<string>>
            {
                new List<string> {
                    #region All
                    //0000 label Overall.AllThrows.Count
                    topFilterExpresion + " " + _allTrajectoryExp,

                    // label Trajectory.AllThrows
                    $"{topFilterExpresion} {_allTrajectoryExp} group trajectory" ,

                    // label AllFlyBalls.AllThrows.Count
                    topFilterExpresion + " " + _allFlyBallExp,

                    // label FlyBallAndFlyout.AllThrows.Count
                    topFilterExpresion + " " + _flyBallPlusFlaryExp,

                    // label AllBunts.AllThrows.Count
                    topFilterExpresion + " " + _allBuntsExp,

                    // label Overall.AllThrows.Count ThrowOutByFielder
                    topFilterExpresion + " " +_allTrajectoryExp,

                    // label Trajectory.AllThrows.Count ThrowOutByFielder
                    $"{topFilterExpresion} {_allTrajectoryExp} group trajectory" ,

                    // label AllFlyBalls.AllThrows.Count ThrowOutByFielder
                    topFilterExpresion + " " + _allFlyBallExp,

                    // label FlyBallAndFlyout.AllThrows.Count ThrowOutByFielder
                    topFilterExpresion + " " + _flyBallPlusFlaryExp,

                    // label AllBunts.AllThrows.Count ThrowOutByFielder
                    topFilterExpresion + " " + _allBuntsExp,

                    #endregion All

                    #region Throwtype

                    //label Overall.AllThrows.Count ThrowoutbyFielderbyThrowType All Throws
                    $"{topFilterExpresion} {_throwTypeExp} {_allTrajectoryExp}",

                    //label Overall.AllThrows.Count ThrowoutbyFielderbyThrowType GropuBy ThrowType All Throws
                    $"{topFilterExpresion} {_throwTypeExp} {_allTrajectoryExp} group fieldingthrowtype",

                    //label Overall.AllThrows.Count ThrowoutbyFielderbyThrowType GropuBy Trajectory All Throws
                    $"{topFilterExpresion} {_throwTypeExp} {_allTrajectoryExp} group fieldingthrowtype" +
                    ",trajectory",

                    //label Overall.AllThrows.Count AllFlyBalls Throws
                    $"{topFilterExpresion} {_throwTypeExp} {_allFlyBallExp} group fieldingthrowtype",

                    //label Overall.AllThrows.Count FlyBallAndFlyout Throws
                    $"{topFilterExpresion} {_throwTypeExp} {_flyBallPlusFlaryExp} group fieldingthrowtype",

                    //label Overall.AllThrows.Count AllBunts Throws
                    $"{topFilterExpresion} {_throwTypeExp} {_allBuntsExp} group fieldingthrowtype",

                    #endregion Throwtype

                    #region ThrowToBases

                    //Overall.AllThrows All Throws
                    topFilterExpresion + " " + _allTrajectoryExp,

                    //Overall.AllThrows All Throws
                    $"{topFilterExpresion} {_allTrajectoryExp} group " +
                    "fieldingthrowtoposition",

                    //Overall.AllThrows All Throws
                    $"{topFilterExpresion} {_allTrajectoryExp} group " +
                    "fieldingthrowtoposition,trajectory",

                    //Overall.AllThrows AllFlyBalls Throws
                    $"{topFilterExpresion} {_allFlyBallExp} group " +
                    "fieldingthrowtoposition",

                    //Overall.AllThrows FlyBallAndFlyout Throws
                    $"{topFilterExpresion} {_flyBallPlusFlaryExp} group " +
                    "fieldingthrowtoposition",

                    //Overall.AllThrows AllBunts Throws
                    $"{topFilterExpresion} {_allBuntsExp} group " +
                    "fieldingthrowtoposition",

                    #endregion ThrowToBases

                    #region AsCutoff

                    //Overall.AllThrows AsCutoff All Throws
                    topFilterExpresion + " " + _allTrajectoryExp,

                    //Overall.AllThrows AsCutoffno All
                    $"{topFilterExpresion} {_asCutoffNoExp} {_allTrajectoryExp}",

                    //Overall.AllThrows AsCutoffyes All
                    $"{topFilterExpresion} {_asCutoffYesExp} {_allTrajectoryExp}",

                    //Overall.AllThrows AsCutoff Cannot identify All
                    $"{topFilterExpresion} {_asCutoffCannotIdentifyExp} {_allTrajectoryExp}",

                    //Overall.AllThrows AsCutoff.CannotIdentify All Throws
                    $"{topFilterExpresion} {_asCutoffCannotIdentifyExp} {_allTrajectoryExp} group " +
                    "trajectory",

                    //Overall.AllThrows AsCutoff.CannotIdentify All Flys
                    $"{topFilterExpresion} {_asCutoffCannotIdentifyExp} {_allFlyBallExp}",

                    //Overall.AllThrows AsCutoff.CannotIdentify All Flys
                    $"{topFilterExpresion} {_asCutoffCannotIdentifyExp} {_flyBallPlusFlaryExp}",

                    //Overall.AllThrows AsCutoff.CannotIdentify All Bunts
                    $"{topFilterExpresion} {_asCutoffCannotIdentifyExp} {_allBuntsExp}",

                    //Overall.AllThrows AsCutoff.Mound                    
                    $"{topFilterExpresion} {_asCutoffMoundExp} {_allTrajectoryExp}",

                    //Overall.AllThrows AsCutoff.Mound                            
                    $"{topFilterExpresion} {_asCutoffMoundExp} {_allTrajectoryExp} group " +
                    "trajectory",

                    //Overall.AllThrows AsCutoff.Mound AllFlyBalls                       
                    $"{topFilterExpresion} {_asCutoffMoundExp} {_allFlyBallExp}",

                    //Overall.AllThrows AsCutoff.Mound AllFlys                   
                    $"{topFilterExpresion} {_asCutoffMoundExp} {_flyBallPlusFlaryExp}",

                    //Overall.AllThrows AsCutoff.Mound AllBunts                           
                    $"{topFilterExpresion} {_asCutoffMoundExp} {_allBuntsExp}",

                    //Overall.AllThrows AsCutoff.HomePlate                                         
                    $"{topFilterExpresion} {_asCutoffHomePlateExp} {_allTrajectoryExp}",

                    //Overall.AllThrows AsCutoff.HomePlate                                          
                    $"{topFilterExpresion} {_asCutoffHomePlateExp} {_allTrajectoryExp} " +
                    "group trajectory",

                    //Overall.AllThrows AsCutoff.HomePlate
                    $"{topFilterExpresion} {_asCutoffHomePlateExp} {_allFlyBallExp}",

                    //Overall.AllThrows AsCutoff.HomePlate
                    $"{topFilterExpresion} {_asCutoffHomePlateExp} {_flyBallPlusFlaryExp}",

                    //Overall.AllThrows AsCutoff.HomePlate
                    $"{topFilterExpresion} {_asCutoffHomePlateExp} {_allBuntsExp}",


                    //Overall.AllThrows AsCutoff.FirstBase
                    $"{topFilterExpresion} {_asCutoffFirstBaseExp} {_allTrajectoryExp}",

                    //Overall.AllThrows AsCutoff.FirstBase
                    $"{topFilterExpresion} {_asCutoffFirstBaseExp} {_allTrajectoryExp} group" +
                    " trajectory",

                    //Overall.AllThrows AsCutoff.FirstBase
                    $"{topFilterExpresion} {_asCutoffFirstBaseExp} {_allFlyBallExp}",

                    //Overall.AllThrows AsCutoff.FirstBase
                    $"{topFilterExpresion} {_asCutoffFirstBaseExp} {_flyBallPlusFlaryExp}",


                    //Overall.AllThrows AsCutoff.FirstBase
                    $"{topFilterExpresion} {_asCutoffFirstBaseExp} {_allBuntsExp}",

                    //Overall.AllThrows AsCutoff.SecondBase
                    $"{topFilterExpresion} {_asCutoffSecondBaseExp} {_allTrajectoryExp}",

                    //Overall.AllThrows AsCutoff.SecondBase
                    $"{topFilterExpresion} {_asCutoffSecondBaseExp} {_allTrajectoryExp} group " +
                    "trajectory",

                    //Overall.AllThrows AsCutoff.SecondBase
                    $"{topFilterExpresion} {_asCutoffSecondBaseExp} {_allFlyBallExp}",

                    //Overall.AllThrows AsCutoff.SecondBase
                    $"{topFilterExpresion} {_asCutoffSecondBaseExp} {_flyBallPlusFlaryExp}",

                    //Overall.AllThrows AsCutoff.SecondBase
                    $"{topFilterExpresion} {_asCutoffSecondBaseExp} {_allBuntsExp}",

                    //Overall.AllThrows AsCutoff.ThirdBase
                    $"{topFilterExpresion} {_asCutoffThirdBaseExp} {_allTrajectoryExp}",

                    //Overall.AllThrows AsCutoff.ThirdBase
                    $"{topFilterExpresion} {_asCutoffThirdBaseExp} {_allTrajectoryExp} group " +
                    "trajectory",

                    //Overall.AllThrows AsCutoff.ThirdBase
                    $"{topFilterExpresion} {_asCutoffThirdBaseExp} {_allFlyBallExp}",

                    //Overall.AllThrows AsCutoff.ThirdBase
                    $"{topFilterExpresion} {_asCutoffThirdBaseExp} {_flyBallPlusFlaryExp}",

                    //Overall.AllThrows AsCutoff.ThirdBase
                    $"{topFilterExpresion} {_asCutoffThirdBaseExp} {_allBuntsExp}",

                    //Overall.AllThrows AsCutoff.LeftField
                    $"{topFilterExpresion} {_asCutoffLeftFieldExp} {_allTrajectoryExp}",

                    //Overall.AllThrows AsCutoff.LeftField
                    $"{topFilterExpresion} {_asCutoffLeftFieldExp} {_allTrajectoryExp} group " +
                    "trajectory",

                    //Overall.AllThrows AsCutoff.LeftField
                    $"{topFilterExpresion} {_asCutoffLeftFieldExp} {_allFlyBallExp}",

                    //Overall.AllThrows AsCutoff.LeftField
                    $"{topFilterExpresion} {_asCutoffLeftFieldExp} {_flyBallPlusFlaryExp}",

                    //Overall.AllThrows AsCutoff.LeftField
                    $"{topFilterExpresion} {_asCutoffLeftFieldExp} {_allBuntsExp}",

                    //Overall.AllThrows AsCutoff.CenterField
                    $"{topFilterExpresion} {_asCutoffCenterFieldExp} {_allTrajectoryExp}",

                    //Overall.AllThrows AsCutoff.CenterField
                    $"{topFilterExpresion} {_asCutoffCenterFieldExp} {_allTrajectoryExp} group" +
                    " trajectory",

                    //Overall.AllThrows AsCutoff.CenterField
                    $"{topFilterExpresion} {_asCutoffCenterFieldExp} {_allFlyBallExp}",

                    //Overall.AllThrows AsCutoff.CenterField
                    $"{topFilterExpresion} {_asCutoffCenterFieldExp} {_flyBallPlusFlaryExp}",

                    //Overall.AllThrows AsCutoff.CenterField
                    $"{topFilterExpresion} {_asCutoffCenterFieldExp} {_allBuntsExp}",

                    //Overall.AllThrows AsCutoff.RightField
                    $"{topFilterExpresion} {_asCutoffRightFieldExp} {_allTrajectoryExp}",

                    //Overall.AllThrows AsCutoff.RightField
                    $"{topFilterExpresion} {_asCutoffRightFieldExp} {_allTrajectoryExp} " +
                    "group trajectory",

                    //Overall.AllThrows AsCutoff.RightField
                    $"{topFilterExpresion} {_asCutoffRightFieldExp} {_allFlyBallExp}",

                    //Overall.AllThrows AsCutoff.RightField
                    $"{topFilterExpresion} {_asCutoffRightFieldExp} {_flyBallPlusFlaryExp}",

                    //Overall.AllThrows AsCutoff.RightField
                    $"{topFilterExpresion} {_asCutoffRightFieldExp} {_allBuntsExp}",

                    #endregion AsCutoff

                    #region ThrowAccuracies

                    //Overall.AllThrows ThrowAccuracy

                    $"{topFilterExpresion} {_throwAccuracyExp} {_allTrajectoryExp}",
                    
                    //Overall.AllThrows OnTarget.Accuracy
                    $"{topFilterExpresion} {_throwAccuracyOnTargetExp} {_allTrajectoryExp}",

                    //Overall.AllThrows OnTarget.Accuracy
                    $"{topFilterExpresion} {_throwAccuracyOnTargetExp} {_allTrajectoryExp} group" +
                    " trajectory",

                    //Overall.AllThrows OnTarget.Accuracy
                    $"{topFilterExpresion} {_throwAccuracyOnTargetExp} {_allFlyBallExp}",

                    //Overall.AllThrows OnTarget.Accuracy
                    $"{topFilterExpresion} {_throwAccuracyOnTargetExp} {_flyBallPlusFlaryExp}",

                    //Overall.AllThrows OnTarget.Accuracy
                    $"{topFilterExpresion} {_throwAccuracyOnTargetExp} {_allBuntsExp}",

                    
                    
                    //Overall.AllThrows Accuracy.OffTarget
                    $"{topFilterExpresion} {_throwAccuracyOfflineExp} {_allTrajectoryExp}",

                    //Overall.AllThrows Accuracy.OffTarget.WideLeftf
                    $"{topFilterExpresion} {_throwAccuracyWideLeftExp} {_allTrajectoryExp}",

                    //Overall.AllThrows Accuracy.OffTarget.WideLeftf
                    $"{topFilterExpresion} {_throwAccuracyWideLeftExp} {_allTrajectoryExp} " +
                    "group trajectory",

                    //Overall.AllThrows Accuracy.OffTarget.WideLeftf
                    $"{topFilterExpresion} {_throwAccuracyWideLeftExp} {_allFlyBallExp}",

                    //Overall.AllThrows Accuracy.OffTarget.WideLeftf
                    $"{topFilterExpresion} {_throwAccuracyWideLeftExp} {_flyBallPlusFlaryExp}",

                    //Overall.AllThrows Accuracy.OffTarget.WideLeftf
                    $"{topFilterExpresion} {_throwAccuracyWideLeftExp} {_allBuntsExp}",

                    //Overall.AllThrows Accuracy.OffTarget.WideRight
                    $"{topFilterExpresion} {_throwAccuracyWideRightExp} {_allTrajectoryExp}",

                    //Overall.AllThrows Accuracy.OffTarget.WideRight
                    $"{topFilterExpresion} {_throwAccuracyWideRightExp} {_allTrajectoryExp}" +
                    " group trajectory",

                    //Overall.AllThrows Accuracy.OffTarget.WideRight
                    $"{topFilterExpresion} {_throwAccuracyWideRightExp} {_allFlyBallExp}",

                    //Overall.AllThrows Accuracy.OffTarget.WideRight
                    $"{topFilterExpresion} {_throwAccuracyWideRightExp} {_flyBallPlusFlaryExp}",

                    //Overall.AllThrows Accuracy.OffTarget.WideRight
                    $"{topFilterExpresion} {_throwAccuracyWideRightExp} {_allBuntsExp}",

                    //Overall.AllThrows Accuracy.OffTarget.High
                    $"{topFilterExpresion} {_throwAccuracyHighExp} {_allTrajectoryExp}",

                    //Overall.AllThrows Accuracy.OffTarget.High
                    $"{topFilterExpresion} {_throwAccuracyHighExp} {_allTrajectoryExp} group" +
                    " trajectory",

                    //Overall.AllThrows Accuracy.OffTarget.High
                    $"{topFilterExpresion} {_throwAccuracyHighExp} {_allFlyBallExp}",

                    //Overall.AllThrows Accuracy.OffTarget.High
                    $"{topFilterExpresion} {_throwAccuracyHighExp} {_flyBallPlusFlaryExp}",

                    //Overall.AllThrows Accuracy.OffTarget.High
                    $"{topFilterExpresion} {_throwAccuracyHighExp} {_allBuntsExp}",

                    //Overall.AllThrows Accuracy.OffTarget.Low
                    $"{topFilterExpresion} {_throwAccuracyLowExp} {_allTrajectoryExp}",

                    //Overall.AllThrows Accuracy.OffTarget.Low
                    $"{topFilterExpresion} {_throwAccuracyLowExp} {_allTrajectoryExp}" +
                    " group trajectory",

                    //Overall.AllThrows Accuracy.OffTarget.Low
                    $"{topFilterExpresion} {_throwAccuracyLowExp} {_allFlyBallExp}",

                    //Overall.AllThrows Accuracy.OffTarget.Low
                    $"{topFilterExpresion} {_throwAccuracyLowExp} {_flyBallPlusFlaryExp}",

                    //Overall.AllThrows Accuracy.OffTarget.Low
                    $"{topFilterExpresion} {_throwAccuracyLowExp} {_allBuntsExp}",

                    //Overall.AllThrows Accuracy.OffTarget.Missed
                    $"{topFilterExpresion} {_throwAccuracyNotOnTargetExp} {_allTrajectoryExp}",

                    //Overall.AllThrows Accuracy.OffTarget.Missed
                    $"{topFilterExpresion} {_throwAccuracyNotOnTargetExp} {_allTrajectoryExp} " +
                    "group trajectory",

                    //Overall.AllThrows Accuracy.OffTarget.Missed
                    $"{topFilterExpresion} {_throwAccuracyNotOnTargetExp} {_allFlyBallExp}",

                    //Overall.AllThrows Accuracy.OffTarget.Missed
                    $"{topFilterExpresion} {_throwAccuracyNotOnTargetExp} {_flyBallPlusFlaryExp}",

                    //Overall.AllThrows Accuracy.OffTarget.Missed
                    $"{topFilterExpresion} {_throwAccuracyNotOnTargetExp} {_allBuntsExp}",
                    #endregion ThrowAccuracies
                }
            };
        }

        /// <summary>
        /// Turns the flat list of service entries into the ordered lines of the report. Sections
        /// run in a fixed order: thrown out by fielder, throw type, throw to, as cutoff, accuracy.
        /// Every row is appended whether or not an entry matches, so the number and order of lines
        /// depend only on the enums, never on the data. A missing entry gives an unfilled line with
        /// a null Id. SingleOrDefault is used where one entry is expected and throws
        /// InvalidOperationException on duplicates. FirstOrDefault is used where several can match.
        /// </summary>
        public override ThrowingReport FillReportModel(
            List<ThrowingReportResult> reports)
        {
            // The report is built against the same Filter that produced the expressions. Lines are
            // added to result.Results in call order.
            var result = new ThrowingReport(Filter);

            #region ThrowOut by Fielder

            // Only entries 0 to 4 are used. An empty input list still yields the full set of
            // unfilled lines for this block.
            var reportsStandai = reports.Where(w => w.Id.Idd >= ThrowingRowIndexOverallIndexFirst
            && w.Id.Idd <= ThrowingRowIndexOverallIndexLast).ToList();

            //Filled main Throwout By Fielder Row
            FillInRowOneThrowingReport(ThrowingRow.THROWNOUTBYFIELDER,
                             reportsStandai,
                             ThrowingRowIndexOverallIndexFirst,
                             ThrowingRowIndexOverallIndexLast,
                             result);
            #endregion ThrowOut by Fielder

            #region ThrowType

            //Filled main ThrowType Row Total Throws.
            var collectionTotalThrowTypeRow = reports
                .SingleOrDefault(w => w.Id.Idd == ThrowingRowIndexThrowTypeIndex && w.Id.ThrowType == AnyTrajectory);

            // Throw-type header line, filled from Idd 10. Here AnyTrajectory stands for a
            // ThrowType of 0, meaning an entry not split by throw type.
            AddRow(ThrowingRow.THROWTYPE, collectionTotalThrowTypeRow, result);

            // Entries 11 to 15. Every per-type lookup in the loop searches only this slice.
            var reportsThrowTypes = reports.Where(w => w.Id.Idd >= ThrowingRowIndexThrowTypeIndexFirst
            && w.Id.Idd <= ThrowingRowIndexThrowTypeIndexLast).ToList();

            ////Fills in Throwing Report Values for ThrowTpe rows
            foreach (var item in Enum.GetValues(typeof(ThrowTypeRow))
                .Cast<int>()
                .Where(x => x != (int)ThrowTypeRow.None))
            {
                //Consolidated Object based on current ThrowType in loop for All Bips
                var collectionThrowTypeRowAllbips = reportsThrowTypes
                    .FirstOrDefault(w => w.Id.ThrowType == item && w.Id.Trajectory == AnyTrajectory);

                // Per-type line. FirstOrDefault keeps the first entry in list order that has this
                // type and Trajectory 0. Positions 11, 13, 14 and 15 can all match, so the line
                // gets the per-type total only if position 11 comes first in the list.
                AddRowThrowType(ThrowingRow.THROWTYPE,
                    (ThrowTypeRow)item,
                    collectionThrowTypeRowAllbips,
                    result);

                //Consolidated Object based on current expresion  in loop FlyBall
                var collectionThrowTypeRowFlyBall = reportsThrowTypes
                    .FirstOrDefault(w => w.Id.ThrowType == item && w.Id.Trajectory == (int)BipType.GroundBall);

                // Ground-ball sub-row for this type. Position 12 is the only entry in the slice
                // grouped by trajectory, so it supplies the GroundBall value.
                AddSubRowBipTypeThrowType(ThrowingRow.THROWTYPE,
                   (ThrowTypeRow)item,
                   BipType.GroundBall,
                   collectionThrowTypeRowFlyBall,
                   result);


                //Consolidated Object based on current ThrowType in loop for AllFliBall
                var collectionThrowTypeRowAllFlyBall = reportsThrowTypes.SingleOrDefault
                    (w => w.Id.Idd == ThrowingRowIndexThrowTypeIndexFirst + 2 &&
                     w.Id.ThrowType == item &&
                     w.Id.Trajectory == AnyTrajectory);

                // Fly-ball subtree for this type. The total comes from position 13 (the first
                // index + 2). Passing 15 as indexLast makes the helper read fly ball plus flare at
                // 14 and single trajectories at 12. The type goes in as throwingType, the last
                // argument, so the child lookups stay within this type; accuracy and throw-to stay
                // 0.
                AddSubRowBipTypeAllFlyBallThrowType(ThrowingRow.THROWTYPE,
                    (ThrowTypeRow)item,
                    collectionThrowTypeRowAllFlyBall,
                    reportsThrowTypes,
                    ThrowingRowIndexThrowTypeIndexLast,
                    result,
                    0,
                    0,
                    (uint)item);

                //Consolidated Object based on current ThrowType in loop for AllBunts 
                var collectionThrowTypeRowAllBunts = reportsThrowTypes.SingleOrDefault
                    (w => w.Id.Idd == ThrowingRowIndexThrowTypeIndexLast &&
                       w.Id.ThrowType == item &&
                       w.Id.Trajectory == AnyTrajectory);

                // Bunt subtree for this type. The total is position 15, and the helper reads
                // single bunt trajectories at 15 - 3 = 12, the same per-type-and-trajectory entry
                // the fly-ball children use.
                AddSubRowBipTypeAllBuntsThrowType(ThrowingRow.THROWTYPE,
                    (ThrowTypeRow)item,
                    collectionThrowTypeRowAllBunts,
                    reportsThrowTypes,
                    ThrowingRowIndexThrowTypeIndexLast,
                    result,
                    0,
                    0,
                    (uint)item);
            }

            #endregion ThrowType

            #region ThrowTo

            //Filled Main ThrowTo Row Total Throw
            var collectionTotalThrowToRow = reports
                .SingleOrDefault(w => w.Id.Idd == ThrowingRowIndexThrowToIndex && w.Id.ThrowToPosition == AnyTrajectory);

            // Throw-to header from Idd 16, matched on ThrowToPosition 0.
            AddRow(ThrowingRow.THROWTOPOSITION, collectionTotalThrowToRow, result);

            // Entries 17 to 21. The loop skips ThrowPositionRow.CannotIdentify, so that value gets
            // no throw-to line.
            var reportsThrowTo = reports.Where(w => w.Id.Idd >= ThrowingRowIndexThrowToIndexFirst
            && w.Id.Idd <= ThrowingRowIndexThrowToIndexLast).ToList();

            //Fills Report Value For ThrowTo Rows 
            foreach (var item in Enum.GetValues(typeof(ThrowPositionRow))
              .Cast<int>()
              .Where(x => x != (int)ThrowPositionRow.CannotIdentify))
            {
                //Consolidated Object based on current ThrowTo in loop for All Bips
                var collectionThrowToBasesAllBips = reportsThrowTo
                    .FirstOrDefault(w => w.Id.ThrowToPosition == item &&
                    w.Id.Trajectory == AnyTrajectory);

                // Per-position line. As with throw types, FirstOrDefault relies on position 17
                // coming before 19, 20 and 21, which can carry the same position with Trajectory
                // 0.
                AddRowPositionRow(ThrowingRow.THROWTOPOSITION,
                        (ThrowPositionRow)item,
                        collectionThrowToBasesAllBips,
                        result);

                //Consolidated Object based on current ThrowTo in loop for FlyBalls
                var collectionThrowToBasesFlyBalls = reportsThrowTo
                   .FirstOrDefault(w => w.Id.ThrowToPosition == item &&
                   w.Id.Trajectory == (int)BipType.GroundBall);

                // Ground-ball sub-row for this position, taken from position 18, the only entry in
                // the slice grouped by trajectory.
                AddSubRowBipTypePositionRow(ThrowingRow.THROWTOPOSITION,
                        (ThrowPositionRow)item,
                        BipType.GroundBall,
                        collectionThrowToBasesFlyBalls,
                        result);

                //Consolidated Object based on current ThrowTo in loop for AllFliBall
                var collectionThrowToBasesAllFlyBall = reportsThrowTo.SingleOrDefault
                    (w => w.Id.Idd == ThrowingRowIndexThrowToIndexFirst + 2 &&
                     w.Id.ThrowToPosition == item &&
                     w.Id.Trajectory == AnyTrajectory);

                // Fly-ball subtree for this position: total at 19, fly ball plus flare at 20,
                // single trajectories at 18. The position is passed as throwingTo, the second of
                // the three trailing values. Swapping it with throwingType would search for the
                // position under the ThrowType key and leave every child empty.
                AddSubRowBipTypeAllFlyBallPositionRow(ThrowingRow.THROWTOPOSITION,
                        (ThrowPositionRow)item,
                        collectionThrowToBasesAllFlyBall,
                        reportsThrowTo,
                        ThrowingRowIndexThrowToIndexLast,
                        result,
                        0,
                        (uint)item,
                        0);

                //Consolidated Object based on current ThrowTo in loop for AllBunts 
                var collectionThrowToBasesAllBunts = reportsThrowTo.SingleOrDefault
                    (w => w.Id.Idd == ThrowingRowIndexThrowToIndexLast &&
                        w.Id.ThrowToPosition == item &&
                         w.Id.Trajectory == AnyTrajectory);

                // Bunt subtree for this position: total at 21 and single bunt trajectories at 21 -
                // 3 = 18, filtered by ThrowToPosition.
                AddSubRowBipTypeAllBuntsPositionRow(ThrowingRow.THROWTOPOSITION,
                        (ThrowPositionRow)item,
                        collectionThrowToBasesAllBunts,
                        reportsThrowTo,
                        ThrowingRowIndexThrowToIndexLast,
                        result,
                        0,
                        (uint)item,
                        0);
            }

            #endregion ThrowTo
            
            // Offset in Idd units. It is added to the as-cutoff and off-target block bounds and
            // advanced by shiftIndexExp after each block.
            int groupIndex = 0;

            #region AsCutoff

            //Filled Main AsCutoff Row Total Throws
            var collectionTotalAsCutoffRow = reports
                .SingleOrDefault(w => w.Id.Idd == ThrowingRowIndexAsCutoffIndex);

            // As-cutoff header from Idd 22. It is looked up by position alone because that
            // expression has no group clause.
            AddRow(ThrowingRow.ASCUTOFF, collectionTotalAsCutoffRow, result);

            //Filled AsCutoff no total
            var collectionAsCutoffNo = reports
                .SingleOrDefault(w => w.Id.Idd == ThrowingRowIndexAsCutoffIndex + 1);

            // Line for throws whose fielding location is outside the listed positions (Idd 23). It
            // goes through the overload without an AsCutoffYesRow.
            AddRowAsCutoff(ThrowingRow.ASCUTOFF, AsCutoffRow.No, collectionAsCutoffNo, result);

            //Filled AsCutoff yes total
            var collectionAsCutoffYes = reports
                .SingleOrDefault(w => w.Id.Idd == ThrowingRowIndexAsCutoffIndex + 2);

            // Line for throws whose fielding location is one of the listed positions (Idd 24). The
            // per-location blocks below are labelled under AsCutoffRow.Yes.
            AddRowAsCutoff(ThrowingRow.ASCUTOFF, AsCutoffRow.Yes, collectionAsCutoffYes, result);

            // Blocks start at 25 (cannot identify) and then follow the fielding locations in
            // BuildExpression order, five entries each.
            foreach (var item in Helpers.Except(Enum.GetValues(typeof(AsCutoffYesRow))
                .Cast<int>(), new[] { (int)AsCutoffYesRow.None }))
            {
                // Slice for the current location block. Example: on the third pass groupIndex is
                // 10, so the slice is 35 to 39, the home-plate block in BuildExpression.
                var reportsAsCutoff = reports.Where(w => w.Id.Idd >= ThrowingRowAsCutoffIndexFirst + groupIndex
                   && w.Id.Idd <= ThrowingRowAsCutoffIndexLast + groupIndex).ToList();

                // The shifted bounds are passed down, so the helper's standard offsets (first,
                // first + 1, first + 2, last) land on this block's entries.
                FillInRowOneThrowingReportAsCutoff(ThrowingRow.ASCUTOFF,
                                AsCutoffRow.Yes,
                                (AsCutoffYesRow)item,
                                reportsAsCutoff,
                                ThrowingRowAsCutoffIndexFirst + groupIndex,
                                ThrowingRowAsCutoffIndexLast + groupIndex,
                                result);

                // Advance to the next block. The same variable is reset to 0 before the accuracy
                // loop reuses it.
                groupIndex += shiftIndexExp;
            }

            #endregion AsCutoff

            #region Accuracy

            //Filled Framework for Accurary section
            var collectionTotalAccuracyRow = reports.SingleOrDefault
                    (w => w.Id.Idd == ThrowingRowIndexThrowAccuracy &&
                     w.Id.ThrowType == AnyTrajectory);

            // Accuracy header from Idd 70. ThrowType 0 selects the entry not split by throw type.
            AddRow(ThrowingRow.THROWACCURACY, collectionTotalAccuracyRow, result);

            // On-target slice, 71 to 75. It is handled as one standard block with no off-target
            // direction.
            var reportsAccuracy = reports.Where(w => w.Id.Idd >= ReportsThrowinAccuracyOnTargetIndexFirst
            && w.Id.Idd <= ReportsThrowinAccuracyOnTargetIndexLast).ToList();

            //Filled In Accuray OnTarget In a general sense.
            FillInRowOneThrowingReportAccuracyOnTarget(ThrowingRow.THROWACCURACY,
                        ThrowAccuracyRow.OnTarget,
                        reportsAccuracy,
                        ReportsThrowinAccuracyOnTargetIndexFirst,
                        ReportsThrowinAccuracyOnTargetIndexLast,
                        result);

            //Filled Offline overall.
            var collectionAccuracyOffline = reports.SingleOrDefault
                    (w => w.Id.Idd == ReportsThrowinAccuracyOfflineIndex);

            // Off-target total from Idd 76, added as a single line labelled OffTarget.
            AddRowAccuracyOffTarget(ThrowingRow.THROWACCURACY,
                ThrowAccuracyRow.OffTarget,
                collectionAccuracyOffline,
                result);

            //Filled In Accuray OffTarget fields based on Direction
            var offTargetRowsArray = Helpers.Except(Enum.GetValues(typeof(OffTargetRow))
                .Cast<int>(), new[] { (int)OffTargetRow.None });

            // Clears the offset left by the as-cutoff loop (45 after nine blocks), so the first
            // direction reads from 77.
            groupIndex = 0;
            // One five-entry block per OffTargetRow value other than None. The enum order is taken
            // to follow the expression order: wide left, wide right, high, low, not on target.
            foreach (var item in offTargetRowsArray)
            {
                // Example: the fourth direction has groupIndex 15, giving the slice 92 to 96, the
                // low block in BuildExpression.
                var reportsAccuracyIndex = reports.Where(w => w.Id.Idd >= ReportsThrowinAccuracyOfflineIndexFirst + groupIndex
                   && w.Id.Idd <= ReportsThrowinAccuracyOfflineIndexLast + groupIndex).ToList();

                // Builds the direction line and its ground-ball, fly-ball and bunt subtrees from
                // the shifted block.
                FillInRowOneThrowingReportAccuracy(ThrowingRow.THROWACCURACY,
                                ThrowAccuracyRow.OffTarget,
                                (OffTargetRow)item,
                                reportsAccuracyIndex,
                                ReportsThrowinAccuracyOfflineIndexFirst + groupIndex,
                                ReportsThrowinAccuracyOfflineIndexLast + groupIndex,
                                result);

                // Steps to the next five positions.
                groupIndex += shiftIndexExp;
            }

            #endregion Accuracy

            // All sections are appended, and the caller receives the lines in the order they were
            // added.
            return result;
        }

        /// <summary>
        /// Adds one standard five-entry block as a row with its subtree. The row comes from
        /// indexRowFirst, a ground-ball sub-row from first + 1, and a fly-ball sub-row from first +
        /// 2 with its per-trajectory children. A bunt sub-row from indexRowLast comes last, with
        /// its children. Example with 0 and 4: row 0, ground ball 1, fly total 2, fly ball plus
        /// flare 3, single fly and bunt trajectories from 1, bunt total 4.
        /// </summary>
        private void FillInRowOneThrowingReport(
            ThrowingRow rowName,
            List<ThrowingReportResult> reportsSelect,
            int indexRowFirst,
            int indexRowLast,
            ThrowingReport result)
        {
            #region AddRow
            //Standard Row
            var reportSelectAllThrows = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexRowFirst);
            // Added first so the row line comes before its sub-rows in result.Results.
            AddRow(rowName, reportSelectAllThrows, result);
            #endregion AddRow

            #region AddSubRowBipType
            //Fly Ball Sub Row
            var reportSelectFlyBalls = reportsSelect.SingleOrDefault
                (w => w.Id.Idd == indexRowFirst + 1 && w.Id.Trajectory == (int)BipType.GroundBall);
            // Ground-ball sub-row. The Trajectory check picks one value out of the grouped entry
            // at first + 1. Without it, SingleOrDefault would see every trajectory of that entry
            // and throw.
            AddSubRowBipType(rowName, BipType.GroundBall, reportSelectFlyBalls, result);
            #endregion AddSubRowBipType

            #region AddSubRowBipTypeAllFlyBall
            //Fly Ball All Sub Row 
            var reportSelectAllFlyBall = reportsSelect.SingleOrDefault
                 (w => w.Id.Idd == indexRowFirst + 2 && w.Id.Trajectory == AnyTrajectory);
            // Fly-ball total line followed by one line per AllFlyBalls value. The last index is
            // passed because that helper counts back from it.
            AddSubRowBipTypeAllFlyBall(rowName,
                                   reportSelectAllFlyBall,
                                   reportsSelect,
                                   indexRowLast,
                                   result);
            #endregion AddSubRowBipTypeAllFlyBall

            #region AddSubRowBipTypeAllBunts
            //All Bunts All Sub Row 
            var reportSelectAllBunt = reportsSelect.SingleOrDefault
                (w => w.Id.Idd == indexRowLast && w.Id.Trajectory == AnyTrajectory);
            // The bunt side counts forward from indexRowFirst instead and reads single bunt
            // trajectories at first + 1.
            AddSubRowBipTypeAllBunts(rowName,
                              reportSelectAllBunt,
                              reportsSelect
                              , indexRowFirst,
                              result);
            #endregion AddSubRowBipTypeAllBunts
        }
        
        /// <summary>
        /// Creates a top-level line labelled only with the section. The Id is null when no entry
        /// matched. The line is appended either way so every report has the same rows, and counts
        /// are copied only from a matching entry.
        /// </summary>
        private void AddRow(ThrowingRow rowName,
            ThrowingReportResult reportSelected,
            ThrowingReport result)
        {
            var reportLine = new ThrowingReportLine(rowName, reportSelected?.Id);

            if (reportSelected != null)
            {
                FillInRowThrowingReport(reportLine, reportSelected);
            }

            result.Results.Add(reportLine);
        }

        /// <summary>
        /// Same pattern as AddRow for a throw-type line, labelled with both the section and the
        /// ThrowTypeRow. With no entry it is still added, with a null Id.
        /// </summary>
        private void AddRowThrowType(ThrowingRow majorRowName,
            ThrowTypeRow rowName,
            ThrowingReportResult reportSelected,
            ThrowingReport result)
        {
            var reportLine = new ThrowingReportLine(majorRowName, rowName, reportSelected?.Id);

            if (reportSelected != null)
            {
                FillInRowThrowingReport(reportLine, reportSelected);
            }
            result.Results.Add(reportLine);
        }
        
        /// <summary>
        /// Line for a throw-to position under its section. It is empty but still appended when no
        /// entry matched.
        /// </summary>
        private void AddRowPositionRow(ThrowingRow majorRowName,
            ThrowPositionRow rowName,
            ThrowingReportResult reportSelected,
            ThrowingReport result)
        {
            var reportLine = new ThrowingReportLine(majorRowName, rowName, reportSelected?.Id);

            if (reportSelected != null)
            {
                FillInRowThrowingReport(reportLine, reportSelected);
            }
            result.Results.Add(reportLine);
        }

        /// <summary>
        /// Line for the as-cutoff No or Yes total. The five-argument overload further down adds the
        /// location for the per-location rows.
        /// </summary>
        private void AddRowAsCutoff(ThrowingRow majorRowName,
            AsCutoffRow asCutoffRow,
            ThrowingReportResult reportSelected,
            ThrowingReport result)
        {
            var reportLine = new ThrowingReportLine(majorRowName, asCutoffRow, reportSelected?.Id);

            if (reportSelected != null)
            {
                FillInRowThrowingReport(reportLine, reportSelected);
            }
            result.Results.Add(reportLine);
        }
        
        /// <summary>
        /// Sub-row under a top-level section, labelled with a BipType. Callers pass
        /// BipType.GroundBall or the casts (BipType)10000 and (BipType)20000. The fly-ball and bunt
        /// child lines repeat the same two casts.
        /// </summary>
        private void AddSubRowBipType(ThrowingRow rowName,
            BipType subRowName,
            ThrowingReportResult reportSelected,
            ThrowingReport result)
        {
            var reportLine = new ThrowingReportLine(rowName, subRowName, reportSelected?.Id);

            if (reportSelected != null)
            {
                FillInRowThrowingReport(reportLine, reportSelected);
            }
            result.Results.Add(reportLine);
        }

        /// <summary>
        /// BipType sub-row beneath a throw-type line. It carries the section, the type and the
        /// BipType, and is added whether or not an entry matched.
        /// </summary>
        private void AddSubRowBipTypeThrowType(ThrowingRow majorRowName,
           ThrowTypeRow rowName,
           BipType subRowName,
           ThrowingReportResult reportSelected,
           ThrowingReport result)
        {
            var reportLine = new ThrowingReportLine(majorRowName, rowName, subRowName, reportSelected?.Id);

            if (reportSelected != null)
            {
                FillInRowThrowingReport(reportLine, reportSelected);
            }
            result.Results.Add(reportLine);
        }
        
        /// <summary>
        /// BipType sub-row beneath a throw-to position line. It carries the section, the position
        /// and the BipType.
        /// </summary>
        private void AddSubRowBipTypePositionRow(ThrowingRow majorRowName,
            ThrowPositionRow rowName,
            BipType subRowName,
            ThrowingReportResult reportSelected,
            ThrowingReport result)
        {
            var reportLine = new ThrowingReportLine(majorRowName, rowName, subRowName, reportSelected?.Id);

            if (reportSelected != null)
            {
                FillInRowThrowingReport(reportLine, reportSelected);
            }
            result.Results.Add(reportLine);
        }

        /// <summary>
        /// Adds the fly-ball total as a (BipType)10000 sub-row and then its children. The three
        /// uint filters default to 0. For the overall section the child lookups therefore need
        /// entries not split by accuracy, throw-to or throw type.
        /// </summary>
        private void AddSubRowBipTypeAllFlyBall(ThrowingRow rowName,
           ThrowingReportResult reportSelect,
           List<ThrowingReportResult> reportsSelect,
           int indexLast,
           ThrowingReport result,
           uint throwAccuary = 0,
           uint throwingTo = 0,
           uint throwingType = 0)
        {
            // Parent first, so its children follow it in result.Results.
            AddSubRowBipType(rowName, (BipType)10000, reportSelect, result);
            AddSubSubRowBipTypeAllFlyBall(rowName,
                reportsSelect,
                indexLast,
                result,
                throwAccuary,
                throwingTo,
                throwingType);
        }

        /// <summary>
        /// Throw-type version of the fly-ball subtree. FillReportModel passes the type in
        /// throwingType so the children match only entries of that type.
        /// </summary>
        private void AddSubRowBipTypeAllFlyBallThrowType(ThrowingRow majorRowName,
           ThrowTypeRow rowName,
           ThrowingReportResult reportSelect,
           List<ThrowingReportResult> reportsSelect,
           int indexLast,
           ThrowingReport result,
           uint throwAccuary = 0,
           uint throwingTo = 0,
           uint throwingType = 0)
        {
            // The parent line carries the throw type as a label; the child lookups filter by the
            // uint throwingType passed on below.
            AddSubRowBipTypeThrowType(majorRowName, rowName, (BipType)10000, reportSelect, result);
            AddSubSubRowBipTypeAllFlyBallThrowType(majorRowName, rowName,
                reportsSelect,
                indexLast,
                result,
                throwAccuary,
                throwingTo,
                throwingType);
        }

        /// <summary>
        /// Bunt subtree for a throw type, labelled (BipType)20000. indexLast is the block's last
        /// position, and the children are read from indexLast - 3.
        /// </summary>
        private void AddSubRowBipTypeAllBuntsThrowType(ThrowingRow majorRowName,
           ThrowTypeRow rowName,
           ThrowingReportResult reportSelect,
           List<ThrowingReportResult> reportsSelect,
           int indexLast,
           ThrowingReport result,
           uint throwAccuary = 0,
           uint throwingTo = 0,
           uint throwingType = 0)
        {
            AddSubRowBipTypeThrowType(majorRowName, rowName, (BipType)20000, reportSelect, result);
            AddSubSubRowBipTypeAllBuntsThrowType(majorRowName, rowName,
                reportsSelect,
                indexLast,
                result,
                throwAccuary,
                throwingTo,
                throwingType);
        }

        /// <summary>
        /// Fly-ball subtree for a throw-to position. The position arrives in throwingTo and is
        /// handed on unchanged to the child lookups.
        /// </summary>
        private void AddSubRowBipTypeAllFlyBallPositionRow(ThrowingRow majorRowName,
            ThrowPositionRow rowName,
            ThrowingReportResult reportSelect,
            List<ThrowingReportResult> reportsSelect,
            int indexLast,
            ThrowingReport result,
            uint throwAccuary = 0,
            uint throwingTo = 0,
            uint throwingType = 0)
        {
            AddSubRowBipTypePositionRow(majorRowName, rowName, (BipType)10000, reportSelect, result);
            AddSubSubRowBipTypeAllFlyBallPositionRow(majorRowName, rowName,
                reportsSelect,
                indexLast,
                result,
                throwAccuary,
                throwingTo,
                throwingType);
        }

        /// <summary>
        /// Bunt subtree for a throw-to position, labelled (BipType)20000. The children count back
        /// from indexLast, like the throw-type version.
        /// </summary>
        private void AddSubRowBipTypeAllBuntsPositionRow(ThrowingRow majorRowName,
            ThrowPositionRow rowName,
            ThrowingReportResult reportSelect,
            List<ThrowingReportResult> reportsSelect,
            int indexLast,
            ThrowingReport result,
            uint throwAccuary = 0,
            uint throwingTo = 0,
            uint throwingType = 0)
        {
            AddSubRowBipTypePositionRow(majorRowName, rowName, (BipType)20000, reportSelect, result);
            AddSubSubRowBipTypeAllBuntsPositionRow(majorRowName, rowName,
                reportsSelect,
                indexLast,
                result,
                throwAccuary,
                throwingTo,
                throwingType);
        }
        
        /// <summary>
        /// Adds one line per AllFlyBalls value except None, in enum order. FlyBallPlusFlare is read
        /// from its own expression at indexLast - 1 with Trajectory 0. Every other value is
        /// compared directly with the Trajectory of the grouped entry at indexLast - 3, so those
        /// enum numbers must equal the trajectory codes in the results. All lookups also require
        /// the three uint keys to match.
        /// </summary>
        private void AddSubSubRowBipTypeAllFlyBall(ThrowingRow rowName,
            List<ThrowingReportResult> reportsSelect,
            int indexLast,
            ThrowingReport result,
            uint throwAccuary = 0,
            uint throwingTo = 0,
            uint throwingType = 0)
        {
            foreach (var itemAllFlyBalls in Enum.GetValues(typeof(AllFlyBalls)).Cast<int>().Where(w => w != (int)AllFlyBalls.None))
            {
                ThrowingReportLine reportLine;
                ThrowingReportResult reportSelectInExpresionOrder;

                // This value spans two trajectories (fly ball and flare), so it cannot be picked
                // out of the entry grouped by single trajectory. It has its own expression
                // instead.
                if (itemAllFlyBalls == (int)AllFlyBalls.FlyBallPlusFlare)
                {
                    reportSelectInExpresionOrder = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexLast - 1
                    && w.Id.Trajectory == AnyTrajectory && w.Id.ThrowAccuracies == throwAccuary &&
                    w.Id.ThrowToPosition == throwingTo
                    && w.Id.ThrowType == throwingType);
                    reportLine = new ThrowingReportLine(rowName,
                         (BipType)10000,
                         AllBuntAndFlyBalls.FlyBallPlusFlare,
                         reportSelectInExpresionOrder?.Id);

                }
                else
                {
                    // Example: with indexLast 4 this reads Idd 1, the overall entry grouped by
                    // trajectory, and keeps the part whose Trajectory equals the current value.
                    reportSelectInExpresionOrder = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexLast - 3
                        && w.Id.Trajectory == itemAllFlyBalls && w.Id.ThrowAccuracies == throwAccuary &&
                    w.Id.ThrowToPosition == throwingTo
                    && w.Id.ThrowType == throwingType);
                    reportLine = new ThrowingReportLine(rowName,
                          (BipType)10000,
                          (AllBuntAndFlyBalls)itemAllFlyBalls,
                          reportSelectInExpresionOrder?.Id);
                }

                // A missing entry leaves the line with its initial counts, but the line is still
                // added below.
                if (reportSelectInExpresionOrder != null)
                {
                    FillInRowThrowingReport(reportLine, reportSelectInExpresionOrder);
                }
                result.Results.Add(reportLine);
            }
        }

        /// <summary>
        /// Adds the bunt total as a (BipType)20000 sub-row, followed by one line per bunt
        /// trajectory. It takes indexFirst, not indexLast, because its children are found at
        /// indexFirst + 1.
        /// </summary>
        private void AddSubRowBipTypeAllBunts(ThrowingRow rowName,
           ThrowingReportResult reportSelect,
           List<ThrowingReportResult> reportsSelect,
           int indexFirst,
           ThrowingReport result,
           uint throwAccuary = 0,
           uint throwingTo = 0,
           uint throwingType = 0)
        {
            AddSubRowBipType(rowName, (BipType)20000, reportSelect, result);
            AddSubSubRowBipTypeAllBunts(rowName,
                reportsSelect,
                indexFirst,
                result,
                throwAccuary,
                throwingTo,
                throwingType);
        }

        /// <summary>
        /// Adds one line per AllBunts value except None. The same integer serves as the Trajectory
        /// key on the grouped entry at indexFirst + 1 and, cast to AllBuntAndFlyBalls, as the
        /// line's label.
        /// </summary>
        private void AddSubSubRowBipTypeAllBunts(ThrowingRow rowName,
            List<ThrowingReportResult> reportsSelect,
            int indexFirst,
            ThrowingReport result,
            uint throwAccuary = 0,
            uint throwingTo = 0,
            uint throwingType = 0)
        {
            foreach (var itemBunt in Enum.GetValues(typeof(AllBunts)).
                Cast<int>().Where(w => w != (int)AllBunts.None))
            {
                // With indexFirst 0 this is Idd 1. Bunts have no combined entry like fly ball plus
                // flare, so every child comes from the grouped entry.
                var reportSelectInExpresionOrder = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexFirst + 1
                      && w.Id.Trajectory == itemBunt && w.Id.ThrowAccuracies == throwAccuary &&
                    w.Id.ThrowToPosition == throwingTo
                    && w.Id.ThrowType == throwingType);
                var reportLine = new ThrowingReportLine(rowName,
                      (BipType)20000,
                      (AllBuntAndFlyBalls)itemBunt,
                      reportSelectInExpresionOrder?.Id);

                if (reportSelectInExpresionOrder != null)
                {
                    FillInRowThrowingReport(reportLine, reportSelectInExpresionOrder);
                }
                result.Results.Add(reportLine);
            }
        }

        /// <summary>
        /// Throw-type copy of the fly-ball children. It makes the same indexLast - 1 and indexLast
        /// - 3 reads (14 and 12 for the throw-type block), and each line is labelled with both the
        /// section and the throw type.
        /// </summary>
        private void AddSubSubRowBipTypeAllFlyBallThrowType(ThrowingRow majorRowName,ThrowTypeRow rowName,
            List<ThrowingReportResult> reportsSelect,
            int indexLast,
            ThrowingReport result,
            uint throwAccuary = 0,
            uint throwingTo = 0,
            uint throwingType = 0)
        {
            foreach (var itemAllFlyBalls in Enum.GetValues(typeof(AllFlyBalls)).Cast<int>().Where(w => w != (int)AllFlyBalls.None))
            {
                ThrowingReportLine reportLine;
                ThrowingReportResult reportSelectInExpresionOrder;

                if (itemAllFlyBalls == (int)AllFlyBalls.FlyBallPlusFlare)
                {
                    // Fly ball plus flare for this throw type: position 14, with ThrowType equal
                    // to throwingType and Trajectory 0.
                    reportSelectInExpresionOrder = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexLast - 1
                    && w.Id.Trajectory == AnyTrajectory && w.Id.ThrowAccuracies == throwAccuary &&
                    w.Id.ThrowToPosition == throwingTo
                    && w.Id.ThrowType == throwingType);
                    reportLine = new ThrowingReportLine(majorRowName, rowName,
                         (BipType)10000,
                         AllBuntAndFlyBalls.FlyBallPlusFlare,
                         reportSelectInExpresionOrder?.Id);

                }
                else
                {
                    reportSelectInExpresionOrder = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexLast - 3
                        && w.Id.Trajectory == itemAllFlyBalls && w.Id.ThrowAccuracies == throwAccuary &&
                    w.Id.ThrowToPosition == throwingTo
                    && w.Id.ThrowType == throwingType);
                    reportLine = new ThrowingReportLine(majorRowName, rowName,
                          (BipType)10000,
                          (AllBuntAndFlyBalls)itemAllFlyBalls,
                          reportSelectInExpresionOrder?.Id);
                }

                if (reportSelectInExpresionOrder != null)
                {
                    FillInRowThrowingReport(reportLine, reportSelectInExpresionOrder);
                }
                result.Results.Add(reportLine);
            }
        }

        /// <summary>
        /// Bunt children for a throw type. It counts back from indexLast and reads indexLast - 3
        /// (12), which equals first + 1 in a five-entry block. The overall and as-cutoff versions
        /// reach the same relative position from indexFirst.
        /// </summary>
        private void AddSubSubRowBipTypeAllBuntsThrowType(ThrowingRow majorRowName, ThrowTypeRow rowName,
            List<ThrowingReportResult> reportsSelect,
            int indexLast,
            ThrowingReport result,
            uint throwAccuary = 0,
            uint throwingTo = 0,
            uint throwingType = 0)
        {
            foreach (var itemBunt in Enum.GetValues(typeof(AllBunts)).
                Cast<int>().Where(w => w != (int)AllBunts.None))
            {
                var reportSelectInExpresionOrder = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexLast - 3
                      && w.Id.Trajectory == itemBunt && w.Id.ThrowAccuracies == throwAccuary &&
                    w.Id.ThrowToPosition == throwingTo
                    && w.Id.ThrowType == throwingType);
                var reportLine = new ThrowingReportLine(majorRowName, rowName,
                      (BipType)20000,
                      (AllBuntAndFlyBalls)itemBunt,
                      reportSelectInExpresionOrder?.Id);

                if (reportSelectInExpresionOrder != null)
                {
                    FillInRowThrowingReport(reportLine, reportSelectInExpresionOrder);
                }
                result.Results.Add(reportLine);
            }
        }


        /// <summary>
        /// Throw-to copy of the fly-ball children. With indexLast 21 it reads 20 for fly ball plus
        /// flare and 18 for single trajectories, each filtered by ThrowToPosition equal to
        /// throwingTo.
        /// </summary>
        private void AddSubSubRowBipTypeAllFlyBallPositionRow(ThrowingRow majorRowName,ThrowPositionRow rowName,
            List<ThrowingReportResult> reportsSelect,
            int indexLast,
            ThrowingReport result,
            uint throwAccuary = 0,
            uint throwingTo = 0,
            uint throwingType = 0)
        {
            foreach (var itemAllFlyBalls in Enum.GetValues(typeof(AllFlyBalls)).Cast<int>().Where(w => w != (int)AllFlyBalls.None))
            {
                ThrowingReportLine reportLine;
                ThrowingReportResult reportSelectInExpresionOrder;

                if (itemAllFlyBalls == (int)AllFlyBalls.FlyBallPlusFlare)
                {
                    reportSelectInExpresionOrder = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexLast - 1
                    && w.Id.Trajectory == AnyTrajectory && w.Id.ThrowAccuracies == throwAccuary &&
                    w.Id.ThrowToPosition == throwingTo
                    && w.Id.ThrowType == throwingType);
                    reportLine = new ThrowingReportLine(majorRowName, rowName,
                         (BipType)10000,
                         AllBuntAndFlyBalls.FlyBallPlusFlare,
                         reportSelectInExpresionOrder?.Id);

                }
                else
                {
                    reportSelectInExpresionOrder = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexLast - 3
                        && w.Id.Trajectory == itemAllFlyBalls && w.Id.ThrowAccuracies == throwAccuary &&
                    w.Id.ThrowToPosition == throwingTo
                    && w.Id.ThrowType == throwingType);
                    reportLine = new ThrowingReportLine(majorRowName, rowName,
                          (BipType)10000,
                          (AllBuntAndFlyBalls)itemAllFlyBalls,
                          reportSelectInExpresionOrder?.Id);
                }

                if (reportSelectInExpresionOrder != null)
                {
                    FillInRowThrowingReport(reportLine, reportSelectInExpresionOrder);
                }
                result.Results.Add(reportLine);
            }
        }

        /// <summary>
        /// Bunt children for a throw-to position, read from 21 - 3 = 18 with ThrowToPosition equal
        /// to the position.
        /// </summary>
        private void AddSubSubRowBipTypeAllBuntsPositionRow(ThrowingRow majorRowName,ThrowPositionRow rowName,
            List<ThrowingReportResult> reportsSelect,
            int indexLast,
            ThrowingReport result,
            uint throwAccuary = 0,
            uint throwingTo = 0,
            uint throwingType = 0)
        {
            foreach (var itemBunt in Enum.GetValues(typeof(AllBunts)).
                Cast<int>().Where(w => w != (int)AllBunts.None))
            {

                var reportSelectInExpresionOrder = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexLast - 3
                      && w.Id.Trajectory == itemBunt && w.Id.ThrowAccuracies == throwAccuary &&
                    w.Id.ThrowToPosition == throwingTo
                    && w.Id.ThrowType == throwingType);
                var reportLine = new ThrowingReportLine(majorRowName, rowName,
                      (BipType)20000,
                      (AllBuntAndFlyBalls)itemBunt,
                      reportSelectInExpresionOrder?.Id);

                if (reportSelectInExpresionOrder != null)
                {
                    FillInRowThrowingReport(reportLine, reportSelectInExpresionOrder);
                }
                result.Results.Add(reportLine);
            }
        }

        /// <summary>
        /// Bunt children for one as-cutoff location, read from indexFirst + 1 of the shifted block.
        /// Each line carries the as-cutoff row, the location and the bunt trajectory.
        /// </summary>
        private void AddSubSubRowBipTypeAllBuntsAsCutoff(ThrowingRow rowName,
            AsCutoffRow asCutoffRow,
            AsCutoffYesRow asCutoffYesRow,
            List<ThrowingReportResult> reportsSelect,
            int indexFirst,
            ThrowingReport result,
            uint throwAccuary = 0,
            uint throwingTo = 0,
            uint throwingType = 0)
        {
            foreach (var itemBunt in Enum.GetValues(typeof(AllBunts)).
                Cast<int>().Where(w => w != (int)AllBunts.None))
            {
                // Example: in the right-field block (65 to 69) this reads Idd 66, the right-field
                // entry grouped by trajectory.
                var reportSelectInExpresionOrder = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexFirst + 1
                      && w.Id.Trajectory == itemBunt && w.Id.ThrowAccuracies == throwAccuary &&
                    w.Id.ThrowToPosition == throwingTo
                    && w.Id.ThrowType == throwingType);
                var reportLine = new ThrowingReportLine(rowName,
                       asCutoffRow,
                       asCutoffYesRow,
                      (BipType)20000,
                      (AllBuntAndFlyBalls)itemBunt,
                      reportSelectInExpresionOrder?.Id);

                if (reportSelectInExpresionOrder != null)
                {
                    FillInRowThrowingReport(reportLine, reportSelectInExpresionOrder);
                }
                result.Results.Add(reportLine);
            }
        }

        /// <summary>
        /// As-cutoff version of the standard block, with the same five offsets. Every line is also
        /// labelled with the AsCutoffRow and the AsCutoffYesRow location. Example for the mound
        /// block (30 to 34): row 30, ground ball 31, fly total 32, fly ball plus flare 33, bunts
        /// 34, single trajectories from 31.
        /// </summary>
        private void FillInRowOneThrowingReportAsCutoff(ThrowingRow rowName,
            AsCutoffRow asCutoffRow,
            AsCutoffYesRow asCutoffYesRow,
            List<ThrowingReportResult> reportsSelect,
            int indexRowFirst,
            int indexRowLast,
            ThrowingReport result)
        {
            #region AddRow
            //Standard Row
            var reportSelectAllThrows = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexRowFirst);
            // Location total from the first entry of the shifted block. That expression has no
            // group clause, so position alone identifies it.
            AddRowAsCutoff(rowName, asCutoffRow, asCutoffYesRow, reportSelectAllThrows, result);
            #endregion AddRow

            #region AddSubRowBipType
            //Fly Ball Sub Row
            var reportSelectFlyBalls = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexRowFirst + 1 &&
            w.Id.Trajectory == (int)BipType.GroundBall);
            AddSubRowBipTypeAsCutoff(rowName, asCutoffRow, asCutoffYesRow,
                BipType.GroundBall,
                reportSelectFlyBalls,
                result);
            #endregion AddSubRowBipType

            #region AddSubRowBipTypeAllFlyBall
            //Fly Ball All Sub Row 
            var reportSelectAllFlyBall = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexRowFirst + 2 && w.Id.Trajectory == AnyTrajectory);
            // The fly-ball helper counts back from the block's last index, so 33 and 31 are read
            // for the mound block.
            AddSubRowBipTypeAllFlyBallAsCutoff(rowName, asCutoffRow, asCutoffYesRow,
                reportSelectAllFlyBall,
                reportsSelect,
                indexRowLast,
                result);
            #endregion AddSubRowBipTypeAllFlyBall

            #region AddSubRowBipTypeAllBunts
            //All Bunts All Sub Row 
            var reportSelectAllBunt = reportsSelect.SingleOrDefault
                (w => w.Id.Idd == indexRowLast && w.Id.Trajectory == AnyTrajectory);
            // The bunt helper counts forward from the block's first index and reads single bunt
            // trajectories at first + 1.
            AddSubRowBipTypeAllBuntsAsCutoff(rowName, asCutoffRow, asCutoffYesRow,
                reportSelectAllBunt,
                reportsSelect,
                indexRowFirst,
                result);
            #endregion AddSubRowBipTypeAllBunts
        }
        
        /// <summary>
        /// Location line under the as-cutoff section. This overload takes the AsCutoffYesRow in
        /// addition to the four-argument one used for the No and Yes totals.
        /// </summary>
        private void AddRowAsCutoff(ThrowingRow rowName, AsCutoffRow asCutoffRow,
            AsCutoffYesRow asCutoffYesRow,
          ThrowingReportResult reportSelected,
          ThrowingReport result)
        {
            var reportLine = new ThrowingReportLine(rowName, asCutoffRow,
                asCutoffYesRow, reportSelected?.Id);

            if (reportSelected != null)
            {
                FillInRowThrowingReport(reportLine, reportSelected);
            }

            result.Results.Add(reportLine);
        }

        /// <summary>
        /// BipType sub-row beneath a location line. It carries the section, the as-cutoff row, the
        /// location and the BipType, and is added even with no entry.
        /// </summary>
        private void AddSubRowBipTypeAsCutoff(ThrowingRow rowName,
          AsCutoffRow asCutoffRow,
          AsCutoffYesRow asCutoffYesRow,
          BipType subRowName,
          ThrowingReportResult reportSelected,
          ThrowingReport result)
        {
            var reportLine = new ThrowingReportLine(rowName, asCutoffRow,
                 asCutoffYesRow, subRowName, reportSelected?.Id);

            if (reportSelected != null)
            {
                FillInRowThrowingReport(reportLine, reportSelected);
            }
            result.Results.Add(reportLine);
        }

        /// <summary>
        /// Fly-ball subtree for a location. The three uint keys stay 0 because the location is
        /// fixed by the expression's filter rather than by a group clause.
        /// </summary>
        private void AddSubRowBipTypeAllFlyBallAsCutoff(ThrowingRow rowName,
           AsCutoffRow asCutoffRow,
           AsCutoffYesRow asCutoffYesRow,
           ThrowingReportResult reportSelect,
           List<ThrowingReportResult> reportsSelect,
           int indexLast,
           ThrowingReport result,
           uint throwAccuary = 0,
           uint throwingTo = 0,
           uint throwingType = 0)
        {
            //Link to AddSubSubRowBipTypeAllFlyBallAsCutoff
            AddSubRowBipTypeAsCutoff(rowName, asCutoffRow, asCutoffYesRow, (BipType)10000, reportSelect, result);
            AddSubSubRowBipTypeAllFlyBallAsCutoff(rowName, asCutoffRow, asCutoffYesRow,
                reportsSelect,
                indexLast,
                result,
                throwAccuary,
                throwingTo,
                throwingType);
        }

        /// <summary>
        /// Bunt subtree for a location, labelled (BipType)20000, with children read from indexFirst
        /// + 1.
        /// </summary>
        private void AddSubRowBipTypeAllBuntsAsCutoff(ThrowingRow rowName,
           AsCutoffRow asCutoffRow,
           AsCutoffYesRow asCutoffYesRow,
           ThrowingReportResult reportSelect,
           List<ThrowingReportResult> reportsSelect,
           int indexFirst,
           ThrowingReport result,
           uint throwAccuary = 0,
           uint throwingTo = 0,
           uint throwingType = 0)
        {
            //Link to AddSubSubRowBipTypeAllBuntsAsCutoff
            AddSubRowBipTypeAsCutoff(rowName, asCutoffRow, asCutoffYesRow, (BipType)20000, reportSelect, result);
            AddSubSubRowBipTypeAllBuntsAsCutoff(rowName, asCutoffRow,
                asCutoffYesRow,
                reportsSelect,
                indexFirst,
                result,
                throwAccuary,
                throwingTo,
                throwingType);
        }

        /// <summary>
        /// As-cutoff copy of the fly-ball children. It reads indexLast - 1 for fly ball plus flare
        /// and indexLast - 3 for single trajectories within the shifted block, and each line
        /// carries the as-cutoff row and the location.
        /// </summary>
        private void AddSubSubRowBipTypeAllFlyBallAsCutoff(ThrowingRow rowName,
            AsCutoffRow asCutoffRow,
            AsCutoffYesRow asCutoffYesRow,
            List<ThrowingReportResult> reportsSelect,
            int indexLast,
            ThrowingReport result,
            uint throwAccuary = 0,
            uint throwingTo = 0,
            uint throwingType = 0)
        {
            foreach (var itemAllFlyBalls in Enum.GetValues(typeof(AllFlyBalls)).Cast<int>().Where(w => w != (int)AllFlyBalls.None))
            {
                ThrowingReportLine reportLine;
                ThrowingReportResult reportSelectInExpresionOrder;

                if (itemAllFlyBalls == (int)AllFlyBalls.FlyBallPlusFlare)
                {
                    //Total of all fly balls
                    reportSelectInExpresionOrder = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexLast - 1
                        && w.Id.Trajectory == AnyTrajectory && w.Id.ThrowAccuracies == throwAccuary
                        && w.Id.ThrowToPosition == throwingTo
                        && w.Id.ThrowType == throwingType);
                    reportLine = new ThrowingReportLine(rowName,
                         asCutoffRow,
                         asCutoffYesRow,
                         (BipType)10000,
                         AllBuntAndFlyBalls.FlyBallPlusFlare,
                         reportSelectInExpresionOrder?.Id);
                }
                else
                {
                    //Single fly ball trajectory
                    reportSelectInExpresionOrder = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexLast - 3
                        && w.Id.Trajectory == itemAllFlyBalls && w.Id.ThrowAccuracies == throwAccuary
                        && w.Id.ThrowToPosition == throwingTo
                        && w.Id.ThrowType == throwingType);
                    reportLine = new ThrowingReportLine(rowName,
                         asCutoffRow,
                         asCutoffYesRow,
                         (BipType)10000,
                         (AllBuntAndFlyBalls)itemAllFlyBalls,
                         reportSelectInExpresionOrder?.Id);
                }

                if (reportSelectInExpresionOrder != null)
                {
                    FillInRowThrowingReport(reportLine, reportSelectInExpresionOrder);
                }
                result.Results.Add(reportLine);
            }
        }

        /// <summary>
        /// Direction line under OffTarget, such as wide left. It is empty and still added when the
        /// block's first entry is missing.
        /// </summary>
        private void AddRowAccuracy(ThrowingRow rowName,
           ThrowAccuracyRow throwAccuracyRow,
           OffTargetRow offTargetRowName,
           ThrowingReportResult reportSelected,
           ThrowingReport result)
        {
            var reportLine = new ThrowingReportLine(rowName, throwAccuracyRow, offTargetRowName, reportSelected?.Id);

            if (reportSelected != null)
            {
                FillInRowThrowingReport(reportLine, reportSelected);
            }

            result.Results.Add(reportLine);
        }

        /// <summary>
        /// Accuracy line with no direction, used for the on-target block total. Its body matches
        /// AddRowAccuracyOffTarget and differs only in the ThrowAccuracyRow passed.
        /// </summary>
        private void AddRowAccuracyOnTarget(ThrowingRow rowName,
           ThrowAccuracyRow throwAccuracyRow,
           ThrowingReportResult reportSelected,
           ThrowingReport result)
        {
            var reportLine = new ThrowingReportLine(rowName, throwAccuracyRow, reportSelected?.Id);

            if (reportSelected != null)
            {
                FillInRowThrowingReport(reportLine, reportSelected);
            }

            result.Results.Add(reportLine);
        }

        /// <summary>
        /// Off-target version of the standard block, labelled with the accuracy row and the
        /// direction. Example for wide right (82 to 86): row 82, ground ball 83, fly total 84, fly
        /// ball plus flare 85, bunts 86, single trajectories from 83.
        /// </summary>
        private void FillInRowOneThrowingReportAccuracy(ThrowingRow rowName,
            ThrowAccuracyRow throwAccuracyRow,
            OffTargetRow offTargetRow,
            List<ThrowingReportResult> reportsSelect,
            int indexRowFirst,
            int indexRowLast,
            ThrowingReport result)
        {
            #region AddRow
            //Standard Row
            var reportSelectAllThrows = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexRowFirst);
            // Direction total from the block's first entry, an ungrouped expression.
            AddRowAccuracy(rowName, throwAccuracyRow, offTargetRow, reportSelectAllThrows, result);
            #endregion AddRow

            #region AddSubRowBipType
            //Fly Ball Sub Row
            var reportSelectFlyBalls = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexRowFirst + 1 && w.Id.Trajectory == (int)BipType.GroundBall);
            AddSubRowBipTypeAccuracy(rowName, throwAccuracyRow, offTargetRow,
                BipType.GroundBall, reportSelectFlyBalls, result);
            #endregion AddSubRowBipType

            #region AddSubRowBipTypeAllFlyBall
            //Fly Ball All Sub Row 
            var reportSelectAllFlyBall = reportsSelect.SingleOrDefault
                (w => w.Id.Idd == indexRowFirst + 2 && w.Id.Trajectory == AnyTrajectory);
            // Fly-ball subtree. It counts back from indexRowLast, so wide right reads 85 and 83.
            AddSubRowBipTypeAllFlyBallAccuracy(rowName, throwAccuracyRow, offTargetRow, reportSelectAllFlyBall, reportsSelect, indexRowLast, result);
            #endregion AddSubRowBipTypeAllFlyBall

            #region AddSubRowBipTypeAllBunts
            //All Bunts All Sub Row 
            var reportSelectAllBunt = reportsSelect.SingleOrDefault
                (w => w.Id.Idd == indexRowLast && w.Id.Trajectory == AnyTrajectory);
            // Bunt subtree. It counts forward from indexRowFirst and reads single bunt
            // trajectories at 83 for wide right.
            AddSubRowBipTypeAllBuntsAccuracy(rowName, throwAccuracyRow, offTargetRow, reportSelectAllBunt, reportsSelect, indexRowFirst, result);
            #endregion AddSubRowBipTypeAllBunts
        }

        /// <summary>
        /// On-target version of the standard block over 71 to 75. Lines carry only the accuracy
        /// row, with no direction. Ground ball, single fly and bunt trajectories all come from the
        /// grouped entry at 72.
        /// </summary>
        private void FillInRowOneThrowingReportAccuracyOnTarget(ThrowingRow rowName,
          ThrowAccuracyRow throwAccuracyRow,
          List<ThrowingReportResult> reportsSelect,
          int indexRowFirst,
          int indexRowLast,
          ThrowingReport result)
        {
            #region AddRow
            //Standard Row
            var reportSelectAllThrows = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexRowFirst);
            // On-target total from Idd 71.
            AddRowAccuracyOnTarget(rowName, throwAccuracyRow, reportSelectAllThrows, result);
            #endregion AddRow

            #region AddSubRowBipType
            //Fly Ball Sub Row
            var reportSelectFlyBalls = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexRowFirst + 1 && w.Id.Trajectory == (int)BipType.GroundBall);

            AddSubRowBipTypeAccuracyOnTarget(rowName, throwAccuracyRow, BipType.GroundBall,
                reportSelectFlyBalls,
                result);
            #endregion AddSubRowBipType

            #region AddSubRowBipTypeAllFlyBall
            //Fly Ball All Sub Row 
            var reportSelectAllFlyBall = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexRowFirst + 2 && w.Id.Trajectory == AnyTrajectory);
            // Fly-ball subtree: total at 73, fly ball plus flare at 74, single trajectories at 72.
            AddSubRowBipTypeAllFlyBallAccuracyOnTarget(rowName, throwAccuracyRow, reportSelectAllFlyBall, reportsSelect, indexRowLast, result);
            #endregion AddSubRowBipTypeAllFlyBall

            #region AddSubRowBipTypeAllBunts
            //All Bunts All Sub Row 
            var reportSelectAllBunt = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexRowLast && w.Id.Trajectory == AnyTrajectory);
            // Bunt subtree: total at 75, with children read from 71 + 1 = 72.
            AddSubRowBipTypeAllBuntsAccuracyOnTarget(rowName, throwAccuracyRow, reportSelectAllBunt, reportsSelect, indexRowFirst, result);
            #endregion AddSubRowBipTypeAllBunts
        }

        /// <summary>
        /// BipType sub-row beneath an off-target direction line. It carries the accuracy row, the
        /// direction and the BipType.
        /// </summary>
        private void AddSubRowBipTypeAccuracy(ThrowingRow rowName,
          ThrowAccuracyRow throwAccuracyRow,
          OffTargetRow offTargetRow,
          BipType subRowName,
          ThrowingReportResult reportSelected,
          ThrowingReport result)
        {
            var reportLine = new ThrowingReportLine(rowName, throwAccuracyRow, offTargetRow, subRowName, reportSelected?.Id);

            if (reportSelected != null)
            {
                FillInRowThrowingReport(reportLine, reportSelected);
            }
            result.Results.Add(reportLine);
        }

        /// <summary>
        /// Fly-ball subtree for an off-target direction. ThrowAccuracies stays 0 in the child
        /// lookups because the accuracy is fixed by the expression's filter, not by a group clause.
        /// </summary>
        private void AddSubRowBipTypeAllFlyBallAccuracy(ThrowingRow rowName,
          ThrowAccuracyRow throwAccuracyRow,
          OffTargetRow offTargetRow,
          ThrowingReportResult reportSelect,
          List<ThrowingReportResult> reportsSelect,
          int indexLast,
          ThrowingReport result,
          uint throwAccuary = 0,
          uint throwingTo = 0,
          uint throwingType = 0)
        {
            AddSubRowBipTypeAccuracy(rowName, throwAccuracyRow, offTargetRow, (BipType)10000, reportSelect, result);
            AddSubSubRowBipTypeAllFlyBallAccuracy(rowName, throwAccuracyRow, offTargetRow,
                reportsSelect,
                indexLast,
                result,
                throwAccuary,
                throwingTo,
                throwingType);
        }

        /// <summary>
        /// Bunt subtree for an off-target direction. Its children are read from indexFirst + 1.
        /// </summary>
        private void AddSubRowBipTypeAllBuntsAccuracy(ThrowingRow rowName,
          ThrowAccuracyRow throwAccuracyRow,
          OffTargetRow offTargetRow,
          ThrowingReportResult reportSelect,
          List<ThrowingReportResult> reportsSelect,
          int indexFirst,
          ThrowingReport result,
          uint throwAccuary = 0,
          uint throwingTo = 0,
          uint throwingType = 0)
        {
            AddSubRowBipTypeAccuracy(rowName, throwAccuracyRow, offTargetRow, (BipType)20000, reportSelect, result);
            AddSubSubRowBipTypeAllBuntsAccuracy(rowName, throwAccuracyRow,
                offTargetRow,
                reportsSelect,
                indexFirst,
                result,
                throwAccuary,
                throwingTo,
                throwingType);
        }

        /// <summary>
        /// BipType sub-row beneath the on-target line, labelled without a direction.
        /// </summary>
        private void AddSubRowBipTypeAccuracyOnTarget(ThrowingRow rowName,
            ThrowAccuracyRow throwAccuracyRow,
            BipType subRowName,
            ThrowingReportResult reportSelected,
            ThrowingReport result)
        {
            var reportLine = new ThrowingReportLine(rowName, throwAccuracyRow, subRowName, reportSelected?.Id);

            if (reportSelected != null)
            {
                FillInRowThrowingReport(reportLine, reportSelected);
            }

            result.Results.Add(reportLine);
        }

        /// <summary>
        /// Fly-ball subtree for the on-target block: total line first, then the fly-ball children
        /// counted back from indexLast.
        /// </summary>
        private void AddSubRowBipTypeAllFlyBallAccuracyOnTarget(ThrowingRow rowName,
             ThrowAccuracyRow throwAccuracyRow,
             ThrowingReportResult reportSelect,
             List<ThrowingReportResult> reportsSelect,
             int indexLast,
             ThrowingReport result,
             uint throwAccuary = 0,
             uint throwingTo = 0,
             uint throwingType = 0)
        {
            AddSubRowBipTypeAccuracyOnTarget(rowName, throwAccuracyRow, (BipType)10000, reportSelect, result);
            AddSubSubRowBipTypeAllFlyBallAccuracyOnTarget(rowName, throwAccuracyRow,
                reportsSelect,
                indexLast,
                result,
                throwAccuary,
                throwingTo,
                throwingType);
        }

        /// <summary>
        /// Bunt subtree for the on-target block: total line, then bunt children read at indexFirst
        /// + 1.
        /// </summary>
        private void AddSubRowBipTypeAllBuntsAccuracyOnTarget(ThrowingRow rowName,
           ThrowAccuracyRow throwAccuracyRow,
           ThrowingReportResult reportSelect,
           List<ThrowingReportResult> reportsSelect,
           int indexFirst,
           ThrowingReport result,
           uint throwAccuary = 0,
           uint throwingTo = 0,
           uint throwingType = 0)
        {
            AddSubRowBipTypeAccuracyOnTarget(rowName, throwAccuracyRow, (BipType)20000, reportSelect, result);
            AddSubSubRowBipTypeAllBuntsAccuracyOnTarget(rowName, throwAccuracyRow,
                reportsSelect,
                indexFirst,
                result,
                throwAccuary,
                throwingTo,
                throwingType);
        }

        /// <summary>
        /// Off-target copy of the fly-ball children. For wide left (77 to 81) it reads 80 for fly
        /// ball plus flare and 78 for single trajectories.
        /// </summary>
        private void AddSubSubRowBipTypeAllFlyBallAccuracy(ThrowingRow rowName,
            ThrowAccuracyRow throwAccuracyRow,
            OffTargetRow offTargetRow,
            List<ThrowingReportResult> reportsSelect,
            int indexLast,
            ThrowingReport result,
            uint throwAccuary = 0,
            uint throwingTo = 0,
            uint throwingType = 0)
        {
            foreach (var itemAllFlyBalls in Enum.GetValues(typeof(AllFlyBalls)).Cast<int>().Where(w => w != (int)AllFlyBalls.None))
            {
                ThrowingReportLine reportLine;
                ThrowingReportResult reportSelectInExpresionOrder;

                if (itemAllFlyBalls == (int)AllFlyBalls.FlyBallPlusFlare)
                {
                    reportSelectInExpresionOrder = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexLast - 1
                    && w.Id.Trajectory == AnyTrajectory && w.Id.ThrowAccuracies == throwAccuary &&
                    w.Id.ThrowToPosition == throwingTo
                    && w.Id.ThrowType == throwingType);
                    reportLine = new ThrowingReportLine(rowName,
                         throwAccuracyRow, offTargetRow,
                         (BipType)10000,
                         AllBuntAndFlyBalls.FlyBallPlusFlare,
                         reportSelectInExpresionOrder?.Id);

                }
                else
                {
                    reportSelectInExpresionOrder = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexLast - 3
                        && w.Id.Trajectory == itemAllFlyBalls && w.Id.ThrowAccuracies == throwAccuary &&
                    w.Id.ThrowToPosition == throwingTo
                    && w.Id.ThrowType == throwingType);
                    reportLine = new ThrowingReportLine(rowName,
                         throwAccuracyRow, offTargetRow,
                          (BipType)10000,
                          (AllBuntAndFlyBalls)itemAllFlyBalls,
                          reportSelectInExpresionOrder?.Id);
                }

                if (reportSelectInExpresionOrder != null)
                {
                    FillInRowThrowingReport(reportLine, reportSelectInExpresionOrder);
                }
                result.Results.Add(reportLine);
            }
        }

        /// <summary>
        /// Off-target copy of the bunt children, read from indexFirst + 1 of the direction block
        /// (78 for wide left).
        /// </summary>
        private void AddSubSubRowBipTypeAllBuntsAccuracy(ThrowingRow rowName,
            ThrowAccuracyRow throwAccuracyRow,
            OffTargetRow offTargetRow,
            List<ThrowingReportResult> reportsSelect,
            int indexFirst,
            ThrowingReport result,
            uint throwAccuary = 0,
            uint throwingTo = 0,
            uint throwingType = 0)
        {
            foreach (var itemBunt in Enum.GetValues(typeof(AllBunts)).
                Cast<int>().Where(w => w != (int)AllBunts.None))
            {
                var reportSelectInExpresionOrder = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexFirst + 1
                      && w.Id.Trajectory == itemBunt && w.Id.ThrowAccuracies == throwAccuary &&
                    w.Id.ThrowToPosition == throwingTo
                    && w.Id.ThrowType == throwingType);
                var reportLine = new ThrowingReportLine(rowName,
                      throwAccuracyRow, offTargetRow,
                      (BipType)20000,
                      (AllBuntAndFlyBalls)itemBunt,
                      reportSelectInExpresionOrder?.Id);

                if (reportSelectInExpresionOrder != null)
                {
                    FillInRowThrowingReport(reportLine, reportSelectInExpresionOrder);
                }
                result.Results.Add(reportLine);
            }
        }

        /// <summary>
        /// On-target copy of the fly-ball children. It reads 74 for fly ball plus flare and 72 for
        /// single trajectories, with lines labelled only by the accuracy row.
        /// </summary>
        private void AddSubSubRowBipTypeAllFlyBallAccuracyOnTarget(ThrowingRow rowName,
         ThrowAccuracyRow throwAccuracyRow,
         List<ThrowingReportResult> reportsSelect,
         int indexLast,
         ThrowingReport result,
         uint throwAccuary = 0,
         uint throwingTo = 0,
         uint throwingType = 0)
        {
            foreach (var itemAllFlyBalls in Enum.GetValues(typeof(AllFlyBalls)).Cast<int>().Where(w => w != (int)AllFlyBalls.None))
            {
                ThrowingReportLine reportLine;
                ThrowingReportResult reportSelectInExpresionOrder;

                if (itemAllFlyBalls == (int)AllFlyBalls.FlyBallPlusFlare)
                {
                    reportSelectInExpresionOrder = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexLast - 1
                    && w.Id.Trajectory == AnyTrajectory && w.Id.ThrowAccuracies == throwAccuary &&
                    w.Id.ThrowToPosition == throwingTo
                    && w.Id.ThrowType == throwingType);
                    reportLine = new ThrowingReportLine(rowName,
                         throwAccuracyRow,
                         (BipType)10000,
                         AllBuntAndFlyBalls.FlyBallPlusFlare,
                         reportSelectInExpresionOrder?.Id);

                }
                else
                {
                    reportSelectInExpresionOrder = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexLast - 3
                        && w.Id.Trajectory == itemAllFlyBalls && w.Id.ThrowAccuracies == throwAccuary &&
                    w.Id.ThrowToPosition == throwingTo
                    && w.Id.ThrowType == throwingType);
                    reportLine = new ThrowingReportLine(rowName,
                         throwAccuracyRow,
                          (BipType)10000,
                          (AllBuntAndFlyBalls)itemAllFlyBalls,
                          reportSelectInExpresionOrder?.Id);
                }

                if (reportSelectInExpresionOrder != null)
                {
                    FillInRowThrowingReport(reportLine, reportSelectInExpresionOrder);
                }
                result.Results.Add(reportLine);
            }
        }

        /// <summary>
        /// On-target copy of the bunt children, read from 71 + 1 = 72.
        /// </summary>
        private void AddSubSubRowBipTypeAllBuntsAccuracyOnTarget(ThrowingRow rowName,
           ThrowAccuracyRow throwAccuracyRow,
           List<ThrowingReportResult> reportsSelect,
           int indexFirst,
           ThrowingReport result,
           uint throwAccuary = 0,
           uint throwingTo = 0,
           uint throwingType = 0)
        {
            foreach (var itemBunt in Enum.GetValues(typeof(AllBunts)).
                Cast<int>().Where(w => w != (int)AllBunts.None))
            {
                var reportSelectInExpresionOrder = reportsSelect.SingleOrDefault(w => w.Id.Idd == indexFirst + 1
                      && w.Id.Trajectory == itemBunt && w.Id.ThrowAccuracies == throwAccuary &&
                    w.Id.ThrowToPosition == throwingTo
                    && w.Id.ThrowType == throwingType);
                var reportLine = new ThrowingReportLine(rowName,
                      throwAccuracyRow,
                      (BipType)20000,
                      (AllBuntAndFlyBalls)itemBunt,
                      reportSelectInExpresionOrder?.Id);

                if (reportSelectInExpresionOrder != null)
                {
                    FillInRowThrowingReport(reportLine, reportSelectInExpresionOrder);
                }
                result.Results.Add(reportLine);
            }
        }

        /// <summary>
        /// Off-target total line from Idd 76, labelled with the accuracy row only. Its body matches
        /// AddRowAccuracyOnTarget.
        /// </summary>
        private void AddRowAccuracyOffTarget(ThrowingRow rowName, 
            ThrowAccuracyRow throwAccuracyRow,
            ThrowingReportResult reportSelected,
            ThrowingReport result)
        {
            var reportLine = new ThrowingReportLine(rowName, 
                throwAccuracyRow, reportSelected?.Id);

            if (reportSelected != null)
            {
                FillInRowThrowingReport(reportLine, reportSelected);
            }

            result.Results.Add(reportLine);
        }

        /// <summary>
        /// Copies one service entry into a line. There are four groups (overall, safe on ball in
        /// play, out on ball in play, throwing error), each holding an all-throws count and five
        /// destination counts. Percentages are then derived from the overall total. Callers invoke
        /// it only with a non-null entry.
        /// </summary>
        private void FillInRowThrowingReport(ThrowingReportLine row,
          ThrowingReportResult r)
        {
            // The denominator for every percentage is taken once from the overall all-throws
            // count.
            var total = r.Overall.AllThrows;
            #region cascade assign
            // Source and target names differ (BipSafe to BIPSafe, BipOut to BIPOuts,
            // BipThrowingError to BIPThrowingError), so a new count must be wired up by hand in
            // both places.
            row.Overall.AllThrows.Count = r.Overall.AllThrows;
            row.Overall.ToFirstBase.Count = r.Overall.ToFirstBase;
            row.Overall.ToSecondBase.Count = r.Overall.ToSecondBase;
            row.Overall.ToThirdBase.Count = r.Overall.ToThirdBase;
            row.Overall.ToHome.Count = r.Overall.ToHome;
            row.Overall.ToCutoff.Count = r.Overall.ToCutoff;

            row.BIPSafe.AllThrows.Count = r.BipSafe.AllThrows;
            row.BIPSafe.ToFirstBase.Count = r.BipSafe.ToFirstBase;
            row.BIPSafe.ToSecondBase.Count = r.BipSafe.ToSecondBase;
            row.BIPSafe.ToThirdBase.Count = r.BipSafe.ToThirdBase;
            row.BIPSafe.ToHome.Count = r.BipSafe.ToHome;
            row.BIPSafe.ToCutoff.Count = r.BipSafe.ToCutoff;

            row.BIPOuts.AllThrows.Count = r.BipOut.AllThrows;
            row.BIPOuts.ToFirstBase.Count = r.BipOut.ToFirstBase;
            row.BIPOuts.ToSecondBase.Count = r.BipOut.ToSecondBase;
            row.BIPOuts.ToThirdBase.Count = r.BipOut.ToThirdBase;
            row.BIPOuts.ToHome.Count = r.BipOut.ToHome;
            row.BIPOuts.ToCutoff.Count = r.BipOut.ToCutoff;

            row.BIPThrowingError.AllThrows.Count = r.BipThrowingError.AllThrows;
            row.BIPThrowingError.ToFirstBase.Count = r.BipThrowingError.ToFirstBase;
            row.BIPThrowingError.ToSecondBase.Count = r.BipThrowingError.ToSecondBase;
            row.BIPThrowingError.ToThirdBase.Count = r.BipThrowingError.ToThirdBase;
            row.BIPThrowingError.ToHome.Count = r.BipThrowingError.ToHome;
            row.BIPThrowingError.ToCutoff.Count = r.BipThrowingError.ToCutoff;

            #endregion cascade assign

            // With a total of 0 the division is skipped, and percentages keep whatever the new
            // line started with.
            if (total > 0)
            {
                foreach (var value in row.AllValues)
                {
                    // Every value is measured against the overall total, not against its own
                    // group's all-throws count. Example: total 40 and ToFirstBase 10 give PCT(10,
                    // 40).
                    value.Percentage = PCT(value.Count, total);
                }
            }
        }
        #region Assets

        /// <summary>
        /// Fetches the aggregated counts for every expression in one call. The throws follow balls in
        /// play, so when pitch events are not selected in the filter, it returns an empty list
        /// without calling the service, and every row ends up empty.
        /// </summary>
        public override async Task<List<ThrowingReportResult>> GetReportData()
        {
            // Awaiting Task.FromResult simply returns a completed empty list from the async
            // method.
            if (!Filter.EventTypesFilter.IsEventTypeSelected(AtBatEventType.Pitch))
                return await Task.FromResult(new List<ThrowingReportResult>());
            // Only the first inner list is sent. FillReportModel maps the results back by the Idd
            // each one carries, which is the position of its expression.
            var data = await Client.Baseball.ThrowingReport.GenerateReport(BuildExpression().First(),
                Filter.DataSourceType.ToSynergyClient());
            // The service result is returned unchanged; FillReportModel does all shaping.
            return data;

        }

        /// <summary>
        /// We are suplied with the given pitch as supplied as a result which was clicked on 
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public override async Task<IEnumerable<VideoAsset>> GetPitchAssets(object result, object column)
        {
            // Filter comes from the base report. Both null checks throw before any cast or service
            // call.
            if (Filter == null)
                throw new ArgumentNullException(nameof(Filter));
            if (result == null)
                throw new ArgumentNullException(nameof(result));

            // The clicked cell arrives as object, so result must be a ThrowingReportLine or the
            // cast throws InvalidCastException.
            var r = (ThrowingReportLine)result;
            var c = (ThrowingReportColumn) column;
            var special = ((ThrowingReportId)r.PitchReportId);
            // Rebuilds the expressions and takes the one at the line's Idd. A line filled from Idd
            // 33 replays the mound fly ball plus flare expression. An Idd outside 0 to 101 throws
            // ArgumentOutOfRangeException.
            var exp = BuildExpression().First()[(int)special.Idd];
            // The descriptor pairs the line's Id, with its grouped keys, and the column's
            // statistic with that expression.
            var descriptor = new ThrowingReportPlaylistDescriptor(((ThrowingReportId) r.PitchReportId),
                c.ToThrowingReportStatistic(), exp);

            // Client.GetAll pages through the playlist, calling GeneratePlaylist with each Skip
            // and Take it supplies.
            var response = await Client.GetAll((Pelberia.Client.GetAllLoadOptions l) =>
                                               Client.Baseball.ThrowingPlaylist.GeneratePlaylist(descriptor, Filter.DataSourceType.ToSynergyClient(), l.Skip, l.Take));

         // Converts the collected playlist into video assets for the caller.
         return await response.ToAssets();
        }

        #endregion
    }
}
