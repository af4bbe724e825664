/*
 * Flattens one player's batted-ball and pitch statistics into a single flat object whose
 * properties are read-only views over six settable sources. A caller assigns BasicPlayerStats and
 * the five stat collections, then reads the derived properties. Each derived property is
 * recomputed on every read, so values always reflect whatever the sources hold at that moment.
 * Basic counts and rates pass straight through as int and double. Each per-category figure is
 * found by an export enum key through Get and turned into a string, and ?. makes a null lookup
 * give null instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Data.Contracts.Export;

namespace Pelberia.Baseball.Data.DataExport.PlayerStats
{
    /// <summary>
    /// Keeps no state beyond the six source properties, and they can be assigned in any order, but
    /// BasicPlayerStats must be non-null before any BasicStats property is read. The string
    /// properties depend only on their own collection and on what Get returns for the requested
    /// key.
    /// </summary>
    public class BatballPlayerStatsEntity
    {
        /// <summary>
        /// Every BasicStats getter below dereferences this without a null check, so reading any of
        /// them while it is null throws NullReferenceException. The per-category string properties
        /// never touch it and still work.
        /// </summary>
        public BasicPlayerStats BasicPlayerStats { get; set; }
        /// <summary>
        /// Searched by ExportPitchType key for every pitch-type property. There are 27 keys with 13
        /// properties each, so reading the whole pitch-type section performs 27 × 13 = 351 Get
        /// calls on this one collection.
        /// </summary>
        public IEnumerable<PitchTypeStat> PitchTypeStats { get; set; }
        /// <summary>
        /// Searched by ExportPitchResult key. Seven keys each expose only Count and Pct, which
        /// gives 14 properties and 14 Get calls when all are read.
        /// </summary>
        public IEnumerable<PitchResultStat> PitchResultStats { get; set; }
        /// <summary>
        /// Searched by ExportBipType key. Nine keys with Count and Pct each give 18 properties in
        /// the bip type section.
        /// </summary>
        public IEnumerable<BipTypeStat> BipTypeStats { get; set; }
        /// <summary>
        /// Searched by ExportBipResult key. Eighteen keys with Count and Pct each give 36
        /// properties, the largest section after pitch types.
        /// </summary>
        public IEnumerable<BipResultStat> BipResultStats { get; set; }
        /// <summary>
        /// Searched by ExportNonBipResult key. Eight keys with Count and Pct each give 16
        /// properties at the end of the class.
        /// </summary>
        public IEnumerable<NonBipResultStat> NonBipResultStats { get; set; }

        // Basic Player Stats properties
        public int BasicStatsCount => BasicPlayerStats.Count;
        /// <summary>
        /// Each int BasicStats property returns the matching member of BasicPlayerStats unchanged.
        /// For example, Games = 12 on the source reads back as 12 here, and nothing is clamped or
        /// defaulted.
        /// </summary>
        public int BasicStatsGames => BasicPlayerStats.Games;
        /// <summary>
        /// BF and AB are exposed side by side with no relation enforced between them. Any
        /// difference between the two comes entirely from how BasicPlayerStats fills them.
        /// </summary>
        public int BasicStatsBF => BasicPlayerStats.BF;
        public int BasicStatsAB => BasicPlayerStats.AB;
        /// <summary>
        /// BIP is read from the basic record, not counted from BipTypeStats or BipResultStats.
        /// Nothing here checks that it equals the Count behind BipTypeOverallTotal or
        /// BipResultOverallTotal.
        /// </summary>
        public int BasicStatsBIP => BasicPlayerStats.BIP;
        /// <summary>
        /// H is passed through as given. This class never adds BasicStatsSingle, Double, Triple and
        /// HR together, so a source where they do not sum to H is reported exactly as received.
        /// </summary>
        public int BasicStatsH => BasicPlayerStats.H;
        /// <summary>
        /// The four hit-type counts are independent pass-throughs. Changing how any one is produced
        /// belongs in BasicPlayerStats, because these getters only forward it.
        /// </summary>
        public int BasicStatsSingle => BasicPlayerStats.Single;
        public int BasicStatsDouble => BasicPlayerStats.Double;
        public int BasicStatsTriple => BasicPlayerStats.Triple;
        public int BasicStatsHR => BasicPlayerStats.HR;
        /// <summary>
        /// RBI and ROE are forwarded without reference to the bip result section. They need not
        /// match BipResultFieldErrorTotal or any other per-category count.
        /// </summary>
        public int BasicStatsRBI => BasicPlayerStats.RBI;
        public int BasicStatsROE => BasicPlayerStats.ROE;
        /// <summary>
        /// BB and IBB come from two separate source members. Whether BB already includes IBB is
        /// decided by BasicPlayerStats, since neither getter adds or subtracts anything.
        /// </summary>
        public int BasicStatsBB => BasicPlayerStats.BB;
        public int BasicStatsIBB => BasicPlayerStats.IBB;
        /// <summary>
        /// K is the basic-record strikeout count. NonBipResultStrikeoutTotal reads a different
        /// collection, and this class does not reconcile the two.
        /// </summary>
        public int BasicStatsK => BasicPlayerStats.K;
        /// <summary>
        /// HBP here and NonBipResultHitByPitchTotal below come from different sources. Nothing
        /// compares them, so they can disagree if the sources do.
        /// </summary>
        public int BasicStatsHBP => BasicPlayerStats.HBP;
        /// <summary>
        /// SH and SF are forwarded as ints. The bip result section has its own SacrificeBunt and
        /// SacrificeFly counts read through Get, and those are separate values.
        /// </summary>
        public int BasicStatsSH => BasicPlayerStats.SH;
        public int BasicStatsSF => BasicPlayerStats.SF;
        /// <summary>
        /// The four rate properties return raw doubles with no rounding or string conversion,
        /// unlike the per-category percentages below that go through AsStringF0. Any precision
        /// shown for these comes from whatever writes them out.
        /// </summary>
        public double BasicStatsAVG => BasicPlayerStats.AVG;
        /// <summary>
        /// OBP is forwarded as a double exactly as BasicPlayerStats holds it. It is not computed
        /// here from BB, HBP, SF or AB.
        /// </summary>
        public double BasicStatsOBP => BasicPlayerStats.OBP;
        /// <summary>
        /// SLG is forwarded, not derived from BasicStatsSingle, Double, Triple and HR. Changing the
        /// source formula changes this value without any edit here.
        /// </summary>
        public double BasicStatsSLG => BasicPlayerStats.SLG;
        /// <summary>
        /// OPS is read from the source, not summed here from BasicStatsOBP and BasicStatsSLG. The
        /// three stay consistent only as far as BasicPlayerStats keeps them consistent.
        /// </summary>
        public double BasicStatsOPS => BasicPlayerStats.OPS;

        // Pitch Type Stats properties
        public string OverallAvg => PitchTypeStats.Get(ExportPitchType.Overall)?.SpeedAvg.AsStringF1();
        /// <summary>
        /// Count is an int turned into text with ToString after the ?. lookup. A stat with Count
        /// 150 yields "150", while a null result from Get yields null rather than "0".
        /// </summary>
        public string OverallTotal => PitchTypeStats.Get(ExportPitchType.Overall)?.Count.ToString();
        /// <summary>
        /// Because ?. short-circuits the whole chain, AsStringF0 runs only when Get returned an
        /// object. The helper is never asked to format a value for a missing entry.
        /// </summary>
        public string OverallPct => PitchTypeStats.Get(ExportPitchType.Overall)?.Pct.AsStringF0();
        /// <summary>
        /// Ball and BallPct are two separate lookups with the same key. If PitchTypeStats is
        /// reassigned between the two reads, the count and its rate can come from different
        /// collections.
        /// </summary>
        public string OverallBall => PitchTypeStats.Get(ExportPitchType.Overall)?.Ball.ToString();
        public string OverallBallPct => PitchTypeStats.Get(ExportPitchType.Overall)?.BallPct.AsStringF0();
        /// <summary>
        /// Strike, Swing, Miss and Chase repeat the same pattern as Ball: a count through ToString
        /// paired with a rate through AsStringF0. Each value comes from one field of the entry
        /// found for the key.
        /// </summary>
        public string OverallStrike => PitchTypeStats.Get(ExportPitchType.Overall)?.Strike.ToString();
        public string OverallStrikePct => PitchTypeStats.Get(ExportPitchType.Overall)?.StrikePct.AsStringF0();
        /// <summary>
        /// Swing is read as its own field of the stat entry. It is not derived here from Strike or
        /// Miss, so any relation between them is whatever the entry contains.
        /// </summary>
        public string OverallSwing => PitchTypeStats.Get(ExportPitchType.Overall)?.Swing.ToString();
        public string OverallSwingPct => PitchTypeStats.Get(ExportPitchType.Overall)?.SwingPct.AsStringF0();
        public string OverallMiss => PitchTypeStats.Get(ExportPitchType.Overall)?.Miss.ToString();
        public string OverallMissPct => PitchTypeStats.Get(ExportPitchType.Overall)?.MissPct.AsStringF0();
        /// <summary>
        /// Chase and ChasePct come from the entry as stored. This class computes no ratio itself; a
        /// ChasePct of 0.0 and one missing entirely differ, since the missing case yields null.
        /// </summary>
        public string OverallChase => PitchTypeStats.Get(ExportPitchType.Overall)?.Chase.ToString();
        public string OverallChasePct => PitchTypeStats.Get(ExportPitchType.Overall)?.ChasePct.AsStringF0();

        /// <summary>
        /// SpeedAvg uses AsStringF1, while every rate in these groups uses AsStringF0. Editing
        /// either helper reformats the matching column in all 27 pitch-type groups at once.
        /// </summary>
        public string NoneAvg => PitchTypeStats.Get(ExportPitchType.None)?.SpeedAvg.AsStringF1();
        /// <summary>
        /// None is its own ExportPitchType key with its own block. Pitches filed under None never
        /// show up in the Unknown or Overall properties through anything this class does.
        /// </summary>
        public string NoneTotal => PitchTypeStats.Get(ExportPitchType.None)?.Count.ToString();
        public string NonePct => PitchTypeStats.Get(ExportPitchType.None)?.Pct.AsStringF0();
        public string NoneBall => PitchTypeStats.Get(ExportPitchType.None)?.Ball.ToString();
        public string NoneBallPct => PitchTypeStats.Get(ExportPitchType.None)?.BallPct.AsStringF0();
        public string NoneStrike => PitchTypeStats.Get(ExportPitchType.None)?.Strike.ToString();
        public string NoneStrikePct => PitchTypeStats.Get(ExportPitchType.None)?.StrikePct.AsStringF0();
        public string NoneSwing => PitchTypeStats.Get(ExportPitchType.None)?.Swing.ToString();
        public string NoneSwingPct => PitchTypeStats.Get(ExportPitchType.None)?.SwingPct.AsStringF0();
        public string NoneMiss => PitchTypeStats.Get(ExportPitchType.None)?.Miss.ToString();
        public string NoneMissPct => PitchTypeStats.Get(ExportPitchType.None)?.MissPct.AsStringF0();
        public string NoneChase => PitchTypeStats.Get(ExportPitchType.None)?.Chase.ToString();
        public string NoneChasePct => PitchTypeStats.Get(ExportPitchType.None)?.ChasePct.AsStringF0();

        /// <summary>
        /// Unknown is looked up separately from None. The two are never merged here, so a
        /// maintainer combining them must do it in the data behind PitchTypeStats or add new
        /// properties.
        /// </summary>
        public string UnknownAvg => PitchTypeStats.Get(ExportPitchType.Unknown)?.SpeedAvg.AsStringF1();
        public string UnknownTotal => PitchTypeStats.Get(ExportPitchType.Unknown)?.Count.ToString();
        public string UnknownPct => PitchTypeStats.Get(ExportPitchType.Unknown)?.Pct.AsStringF0();
        public string UnknownBall => PitchTypeStats.Get(ExportPitchType.Unknown)?.Ball.ToString();
        public string UnknownBallPct => PitchTypeStats.Get(ExportPitchType.Unknown)?.BallPct.AsStringF0();
        public string UnknownStrike => PitchTypeStats.Get(ExportPitchType.Unknown)?.Strike.ToString();
        public string UnknownStrikePct => PitchTypeStats.Get(ExportPitchType.Unknown)?.StrikePct.AsStringF0();
        public string UnknownSwing => PitchTypeStats.Get(ExportPitchType.Unknown)?.Swing.ToString();
        public string UnknownSwingPct => PitchTypeStats.Get(ExportPitchType.Unknown)?.SwingPct.AsStringF0();
        public string UnknownMiss => PitchTypeStats.Get(ExportPitchType.Unknown)?.Miss.ToString();
        public string UnknownMissPct => PitchTypeStats.Get(ExportPitchType.Unknown)?.MissPct.AsStringF0();
        public string UnknownChase => PitchTypeStats.Get(ExportPitchType.Unknown)?.Chase.ToString();
        public string UnknownChasePct => PitchTypeStats.Get(ExportPitchType.Unknown)?.ChasePct.AsStringF0();

        /// <summary>
        /// Every pitch-type group has the same thirteen properties: one speed average, six counts
        /// and six rates. Nothing enumerates ExportPitchType, so a new enum member gets no
        /// properties until a block like this is added for it.
        /// </summary>
        public string ChangeupAvg => PitchTypeStats.Get(ExportPitchType.Changeup)?.SpeedAvg.AsStringF1();
        public string ChangeupTotal => PitchTypeStats.Get(ExportPitchType.Changeup)?.Count.ToString();
        public string ChangeupPct => PitchTypeStats.Get(ExportPitchType.Changeup)?.Pct.AsStringF0();
        public string ChangeupBall => PitchTypeStats.Get(ExportPitchType.Changeup)?.Ball.ToString();
        public string ChangeupBallPct => PitchTypeStats.Get(ExportPitchType.Changeup)?.BallPct.AsStringF0();
        public string ChangeupStrike => PitchTypeStats.Get(ExportPitchType.Changeup)?.Strike.ToString();
        public string ChangeupStrikePct => PitchTypeStats.Get(ExportPitchType.Changeup)?.StrikePct.AsStringF0();
        public string ChangeupSwing => PitchTypeStats.Get(ExportPitchType.Changeup)?.Swing.ToString();
        public string ChangeupSwingPct => PitchTypeStats.Get(ExportPitchType.Changeup)?.SwingPct.AsStringF0();
        public string ChangeupMiss => PitchTypeStats.Get(ExportPitchType.Changeup)?.Miss.ToString();
        public string ChangeupMissPct => PitchTypeStats.Get(ExportPitchType.Changeup)?.MissPct.AsStringF0();
        public string ChangeupChase => PitchTypeStats.Get(ExportPitchType.Changeup)?.Chase.ToString();
        public string ChangeupChasePct => PitchTypeStats.Get(ExportPitchType.Changeup)?.ChasePct.AsStringF0();

        /// <summary>
        /// Each getter repeats the lookup rather than sharing one result. Reading all thirteen
        /// Curveball properties therefore calls Get thirteen times with the same key.
        /// </summary>
        public string CurveballAvg => PitchTypeStats.Get(ExportPitchType.Curveball)?.SpeedAvg.AsStringF1();
        public string CurveballTotal => PitchTypeStats.Get(ExportPitchType.Curveball)?.Count.ToString();
        public string CurveballPct => PitchTypeStats.Get(ExportPitchType.Curveball)?.Pct.AsStringF0();
        public string CurveballBall => PitchTypeStats.Get(ExportPitchType.Curveball)?.Ball.ToString();
        public string CurveballBallPct => PitchTypeStats.Get(ExportPitchType.Curveball)?.BallPct.AsStringF0();
        public string CurveballStrike => PitchTypeStats.Get(ExportPitchType.Curveball)?.Strike.ToString();
        public string CurveballStrikePct => PitchTypeStats.Get(ExportPitchType.Curveball)?.StrikePct.AsStringF0();
        public string CurveballSwing => PitchTypeStats.Get(ExportPitchType.Curveball)?.Swing.ToString();
        public string CurveballSwingPct => PitchTypeStats.Get(ExportPitchType.Curveball)?.SwingPct.AsStringF0();
        public string CurveballMiss => PitchTypeStats.Get(ExportPitchType.Curveball)?.Miss.ToString();
        public string CurveballMissPct => PitchTypeStats.Get(ExportPitchType.Curveball)?.MissPct.AsStringF0();
        public string CurveballChase => PitchTypeStats.Get(ExportPitchType.Curveball)?.Chase.ToString();
        public string CurveballChasePct => PitchTypeStats.Get(ExportPitchType.Curveball)?.ChasePct.AsStringF0();

        /// <summary>
        /// The key and the property prefix must match in all thirteen lines of a block. The
        /// compiler accepts a Cutter-named property that passes another key, so a copied block
        /// needs every key checked.
        /// </summary>
        public string CutterAvg => PitchTypeStats.Get(ExportPitchType.Cutter)?.SpeedAvg.AsStringF1();
        public string CutterTotal => PitchTypeStats.Get(ExportPitchType.Cutter)?.Count.ToString();
        public string CutterPct => PitchTypeStats.Get(ExportPitchType.Cutter)?.Pct.AsStringF0();
        public string CutterBall => PitchTypeStats.Get(ExportPitchType.Cutter)?.Ball.ToString();
        public string CutterBallPct => PitchTypeStats.Get(ExportPitchType.Cutter)?.BallPct.AsStringF0();
        public string CutterStrike => PitchTypeStats.Get(ExportPitchType.Cutter)?.Strike.ToString();
        public string CutterStrikePct => PitchTypeStats.Get(ExportPitchType.Cutter)?.StrikePct.AsStringF0();
        public string CutterSwing => PitchTypeStats.Get(ExportPitchType.Cutter)?.Swing.ToString();
        public string CutterSwingPct => PitchTypeStats.Get(ExportPitchType.Cutter)?.SwingPct.AsStringF0();
        public string CutterMiss => PitchTypeStats.Get(ExportPitchType.Cutter)?.Miss.ToString();
        public string CutterMissPct => PitchTypeStats.Get(ExportPitchType.Cutter)?.MissPct.AsStringF0();
        public string CutterChase => PitchTypeStats.Get(ExportPitchType.Cutter)?.Chase.ToString();
        public string CutterChasePct => PitchTypeStats.Get(ExportPitchType.Cutter)?.ChasePct.AsStringF0();

        /// <summary>
        /// Eephus follows the same shape. A key that has no entry yields null for all thirteen
        /// properties, not zeros, since ?. stops before ToString or the formatting helper.
        /// </summary>
        public string EephusAvg => PitchTypeStats.Get(ExportPitchType.Eephus)?.SpeedAvg.AsStringF1();
        public string EephusTotal => PitchTypeStats.Get(ExportPitchType.Eephus)?.Count.ToString();
        public string EephusPct => PitchTypeStats.Get(ExportPitchType.Eephus)?.Pct.AsStringF0();
        public string EephusBall => PitchTypeStats.Get(ExportPitchType.Eephus)?.Ball.ToString();
        public string EephusBallPct => PitchTypeStats.Get(ExportPitchType.Eephus)?.BallPct.AsStringF0();
        public string EephusStrike => PitchTypeStats.Get(ExportPitchType.Eephus)?.Strike.ToString();
        public string EephusStrikePct => PitchTypeStats.Get(ExportPitchType.Eephus)?.StrikePct.AsStringF0();
        public string EephusSwing => PitchTypeStats.Get(ExportPitchType.Eephus)?.Swing.ToString();
        public string EephusSwingPct => PitchTypeStats.Get(ExportPitchType.Eephus)?.SwingPct.AsStringF0();
        public string EephusMiss => PitchTypeStats.Get(ExportPitchType.Eephus)?.Miss.ToString();
        public string EephusMissPct => PitchTypeStats.Get(ExportPitchType.Eephus)?.MissPct.AsStringF0();
        public string EephusChase => PitchTypeStats.Get(ExportPitchType.Eephus)?.Chase.ToString();
        public string EephusChasePct => PitchTypeStats.Get(ExportPitchType.Eephus)?.ChasePct.AsStringF0();

        /// <summary>
        /// Fastball, FastballFourSeam and FastballTwoSeam use three distinct keys. No property adds
        /// the seam variants into the Fastball figures, so each group shows only its own entry.
        /// </summary>
        public string FastballAvg => PitchTypeStats.Get(ExportPitchType.Fastball)?.SpeedAvg.AsStringF1();
        public string FastballTotal => PitchTypeStats.Get(ExportPitchType.Fastball)?.Count.ToString();
        public string FastballPct => PitchTypeStats.Get(ExportPitchType.Fastball)?.Pct.AsStringF0();
        public string FastballBall => PitchTypeStats.Get(ExportPitchType.Fastball)?.Ball.ToString();
        public string FastballBallPct => PitchTypeStats.Get(ExportPitchType.Fastball)?.BallPct.AsStringF0();
        public string FastballStrike => PitchTypeStats.Get(ExportPitchType.Fastball)?.Strike.ToString();
        public string FastballStrikePct => PitchTypeStats.Get(ExportPitchType.Fastball)?.StrikePct.AsStringF0();
        public string FastballSwing => PitchTypeStats.Get(ExportPitchType.Fastball)?.Swing.ToString();
        public string FastballSwingPct => PitchTypeStats.Get(ExportPitchType.Fastball)?.SwingPct.AsStringF0();
        public string FastballMiss => PitchTypeStats.Get(ExportPitchType.Fastball)?.Miss.ToString();
        public string FastballMissPct => PitchTypeStats.Get(ExportPitchType.Fastball)?.MissPct.AsStringF0();
        public string FastballChase => PitchTypeStats.Get(ExportPitchType.Fastball)?.Chase.ToString();
        public string FastballChasePct => PitchTypeStats.Get(ExportPitchType.Fastball)?.ChasePct.AsStringF0();

        /// <summary>
        /// Forkball and Splitter are separate keys and separate blocks. Neither reads the other's
        /// entry, even though their names sit close together when scanning the list.
        /// </summary>
        public string ForkballAvg => PitchTypeStats.Get(ExportPitchType.Forkball)?.SpeedAvg.AsStringF1();
        public string ForkballTotal => PitchTypeStats.Get(ExportPitchType.Forkball)?.Count.ToString();
        public string ForkballPct => PitchTypeStats.Get(ExportPitchType.Forkball)?.Pct.AsStringF0();
        public string ForkballBall => PitchTypeStats.Get(ExportPitchType.Forkball)?.Ball.ToString();
        public string ForkballBallPct => PitchTypeStats.Get(ExportPitchType.Forkball)?.BallPct.AsStringF0();
        public string ForkballStrike => PitchTypeStats.Get(ExportPitchType.Forkball)?.Strike.ToString();
        public string ForkballStrikePct => PitchTypeStats.Get(ExportPitchType.Forkball)?.StrikePct.AsStringF0();
        public string ForkballSwing => PitchTypeStats.Get(ExportPitchType.Forkball)?.Swing.ToString();
        public string ForkballSwingPct => PitchTypeStats.Get(ExportPitchType.Forkball)?.SwingPct.AsStringF0();
        public string ForkballMiss => PitchTypeStats.Get(ExportPitchType.Forkball)?.Miss.ToString();
        public string ForkballMissPct => PitchTypeStats.Get(ExportPitchType.Forkball)?.MissPct.AsStringF0();
        public string ForkballChase => PitchTypeStats.Get(ExportPitchType.Forkball)?.Chase.ToString();
        public string ForkballChasePct => PitchTypeStats.Get(ExportPitchType.Forkball)?.ChasePct.AsStringF0();

        /// <summary>
        /// The FastballFourSeam group uses the full enum member name as its prefix, so property
        /// names here are longer than in most blocks. The key passed to Get is still the only thing
        /// that selects data.
        /// </summary>
        public string FastballFourSeamAvg => PitchTypeStats.Get(ExportPitchType.FastballFourSeam)?.SpeedAvg.AsStringF1();
        public string FastballFourSeamTotal => PitchTypeStats.Get(ExportPitchType.FastballFourSeam)?.Count.ToString();
        public string FastballFourSeamPct => PitchTypeStats.Get(ExportPitchType.FastballFourSeam)?.Pct.AsStringF0();
        public string FastballFourSeamBall => PitchTypeStats.Get(ExportPitchType.FastballFourSeam)?.Ball.ToString();
        public string FastballFourSeamBallPct => PitchTypeStats.Get(ExportPitchType.FastballFourSeam)?.BallPct.AsStringF0();
        public string FastballFourSeamStrike => PitchTypeStats.Get(ExportPitchType.FastballFourSeam)?.Strike.ToString();
        public string FastballFourSeamStrikePct => PitchTypeStats.Get(ExportPitchType.FastballFourSeam)?.StrikePct.AsStringF0();
        public string FastballFourSeamSwing => PitchTypeStats.Get(ExportPitchType.FastballFourSeam)?.Swing.ToString();
        public string FastballFourSeamSwingPct => PitchTypeStats.Get(ExportPitchType.FastballFourSeam)?.SwingPct.AsStringF0();
        public string FastballFourSeamMiss => PitchTypeStats.Get(ExportPitchType.FastballFourSeam)?.Miss.ToString();
        public string FastballFourSeamMissPct => PitchTypeStats.Get(ExportPitchType.FastballFourSeam)?.MissPct.AsStringF0();
        public string FastballFourSeamChase => PitchTypeStats.Get(ExportPitchType.FastballFourSeam)?.Chase.ToString();
        public string FastballFourSeamChasePct => PitchTypeStats.Get(ExportPitchType.FastballFourSeam)?.ChasePct.AsStringF0();

        /// <summary>
        /// KnuckleCurve and Knuckleball differ by one word and use different keys. Swapping them
        /// while editing would silently move data between the two groups, because both compile.
        /// </summary>
        public string KnuckleCurveAvg => PitchTypeStats.Get(ExportPitchType.KnuckleCurve)?.SpeedAvg.AsStringF1();
        public string KnuckleCurveTotal => PitchTypeStats.Get(ExportPitchType.KnuckleCurve)?.Count.ToString();
        public string KnuckleCurvePct => PitchTypeStats.Get(ExportPitchType.KnuckleCurve)?.Pct.AsStringF0();
        public string KnuckleCurveBall => PitchTypeStats.Get(ExportPitchType.KnuckleCurve)?.Ball.ToString();
        public string KnuckleCurveBallPct => PitchTypeStats.Get(ExportPitchType.KnuckleCurve)?.BallPct.AsStringF0();
        public string KnuckleCurveStrike => PitchTypeStats.Get(ExportPitchType.KnuckleCurve)?.Strike.ToString();
        public string KnuckleCurveStrikePct => PitchTypeStats.Get(ExportPitchType.KnuckleCurve)?.StrikePct.AsStringF0();
        public string KnuckleCurveSwing => PitchTypeStats.Get(ExportPitchType.KnuckleCurve)?.Swing.ToString();
        public string KnuckleCurveSwingPct => PitchTypeStats.Get(ExportPitchType.KnuckleCurve)?.SwingPct.AsStringF0();
        public string KnuckleCurveMiss => PitchTypeStats.Get(ExportPitchType.KnuckleCurve)?.Miss.ToString();
        public string KnuckleCurveMissPct => PitchTypeStats.Get(ExportPitchType.KnuckleCurve)?.MissPct.AsStringF0();
        public string KnuckleCurveChase => PitchTypeStats.Get(ExportPitchType.KnuckleCurve)?.Chase.ToString();
        public string KnuckleCurveChasePct => PitchTypeStats.Get(ExportPitchType.KnuckleCurve)?.ChasePct.AsStringF0();

        /// <summary>
        /// The Knuckleball block mirrors KnuckleCurve line for line. Only the enum member passed to
        /// Get differs, and that argument is what ties each column to its data.
        /// </summary>
        public string KnuckleballAvg => PitchTypeStats.Get(ExportPitchType.Knuckleball)?.SpeedAvg.AsStringF1();
        public string KnuckleballTotal => PitchTypeStats.Get(ExportPitchType.Knuckleball)?.Count.ToString();
        public string KnuckleballPct => PitchTypeStats.Get(ExportPitchType.Knuckleball)?.Pct.AsStringF0();
        public string KnuckleballBall => PitchTypeStats.Get(ExportPitchType.Knuckleball)?.Ball.ToString();
        public string KnuckleballBallPct => PitchTypeStats.Get(ExportPitchType.Knuckleball)?.BallPct.AsStringF0();
        public string KnuckleballStrike => PitchTypeStats.Get(ExportPitchType.Knuckleball)?.Strike.ToString();
        public string KnuckleballStrikePct => PitchTypeStats.Get(ExportPitchType.Knuckleball)?.StrikePct.AsStringF0();
        public string KnuckleballSwing => PitchTypeStats.Get(ExportPitchType.Knuckleball)?.Swing.ToString();
        public string KnuckleballSwingPct => PitchTypeStats.Get(ExportPitchType.Knuckleball)?.SwingPct.AsStringF0();
        public string KnuckleballMiss => PitchTypeStats.Get(ExportPitchType.Knuckleball)?.Miss.ToString();
        public string KnuckleballMissPct => PitchTypeStats.Get(ExportPitchType.Knuckleball)?.MissPct.AsStringF0();
        public string KnuckleballChase => PitchTypeStats.Get(ExportPitchType.Knuckleball)?.Chase.ToString();
        public string KnuckleballChasePct => PitchTypeStats.Get(ExportPitchType.Knuckleball)?.ChasePct.AsStringF0();

        /// <summary>
        /// Screwball uses the standard thirteen-property pattern. Its speed average goes through
        /// AsStringF1 like every other group's.
        /// </summary>
        public string ScrewballAvg => PitchTypeStats.Get(ExportPitchType.Screwball)?.SpeedAvg.AsStringF1();
        public string ScrewballTotal => PitchTypeStats.Get(ExportPitchType.Screwball)?.Count.ToString();
        public string ScrewballPct => PitchTypeStats.Get(ExportPitchType.Screwball)?.Pct.AsStringF0();
        public string ScrewballBall => PitchTypeStats.Get(ExportPitchType.Screwball)?.Ball.ToString();
        public string ScrewballBallPct => PitchTypeStats.Get(ExportPitchType.Screwball)?.BallPct.AsStringF0();
        public string ScrewballStrike => PitchTypeStats.Get(ExportPitchType.Screwball)?.Strike.ToString();
        public string ScrewballStrikePct => PitchTypeStats.Get(ExportPitchType.Screwball)?.StrikePct.AsStringF0();
        public string ScrewballSwing => PitchTypeStats.Get(ExportPitchType.Screwball)?.Swing.ToString();
        public string ScrewballSwingPct => PitchTypeStats.Get(ExportPitchType.Screwball)?.SwingPct.AsStringF0();
        public string ScrewballMiss => PitchTypeStats.Get(ExportPitchType.Screwball)?.Miss.ToString();
        public string ScrewballMissPct => PitchTypeStats.Get(ExportPitchType.Screwball)?.MissPct.AsStringF0();
        public string ScrewballChase => PitchTypeStats.Get(ExportPitchType.Screwball)?.Chase.ToString();
        public string ScrewballChasePct => PitchTypeStats.Get(ExportPitchType.Screwball)?.ChasePct.AsStringF0();

        /// <summary>
        /// Sinker has no link to the Fastball or FastballTwoSeam blocks. Its values come only from
        /// the entry Get returns for ExportPitchType.Sinker.
        /// </summary>
        public string SinkerAvg => PitchTypeStats.Get(ExportPitchType.Sinker)?.SpeedAvg.AsStringF1();
        public string SinkerTotal => PitchTypeStats.Get(ExportPitchType.Sinker)?.Count.ToString();
        public string SinkerPct => PitchTypeStats.Get(ExportPitchType.Sinker)?.Pct.AsStringF0();
        public string SinkerBall => PitchTypeStats.Get(ExportPitchType.Sinker)?.Ball.ToString();
        public string SinkerBallPct => PitchTypeStats.Get(ExportPitchType.Sinker)?.BallPct.AsStringF0();
        public string SinkerStrike => PitchTypeStats.Get(ExportPitchType.Sinker)?.Strike.ToString();
        public string SinkerStrikePct => PitchTypeStats.Get(ExportPitchType.Sinker)?.StrikePct.AsStringF0();
        public string SinkerSwing => PitchTypeStats.Get(ExportPitchType.Sinker)?.Swing.ToString();
        public string SinkerSwingPct => PitchTypeStats.Get(ExportPitchType.Sinker)?.SwingPct.AsStringF0();
        public string SinkerMiss => PitchTypeStats.Get(ExportPitchType.Sinker)?.Miss.ToString();
        public string SinkerMissPct => PitchTypeStats.Get(ExportPitchType.Sinker)?.MissPct.AsStringF0();
        public string SinkerChase => PitchTypeStats.Get(ExportPitchType.Sinker)?.Chase.ToString();
        public string SinkerChasePct => PitchTypeStats.Get(ExportPitchType.Sinker)?.ChasePct.AsStringF0();

        /// <summary>
        /// Slider, Slurve and Sweeper are three unrelated keys. None of their properties aggregate
        /// across the others, so a pitch counted under one key does not appear in the others'
        /// figures.
        /// </summary>
        public string SliderAvg => PitchTypeStats.Get(ExportPitchType.Slider)?.SpeedAvg.AsStringF1();
        public string SliderTotal => PitchTypeStats.Get(ExportPitchType.Slider)?.Count.ToString();
        public string SliderPct => PitchTypeStats.Get(ExportPitchType.Slider)?.Pct.AsStringF0();
        public string SliderBall => PitchTypeStats.Get(ExportPitchType.Slider)?.Ball.ToString();
        public string SliderBallPct => PitchTypeStats.Get(ExportPitchType.Slider)?.BallPct.AsStringF0();
        public string SliderStrike => PitchTypeStats.Get(ExportPitchType.Slider)?.Strike.ToString();
        public string SliderStrikePct => PitchTypeStats.Get(ExportPitchType.Slider)?.StrikePct.AsStringF0();
        public string SliderSwing => PitchTypeStats.Get(ExportPitchType.Slider)?.Swing.ToString();
        public string SliderSwingPct => PitchTypeStats.Get(ExportPitchType.Slider)?.SwingPct.AsStringF0();
        public string SliderMiss => PitchTypeStats.Get(ExportPitchType.Slider)?.Miss.ToString();
        public string SliderMissPct => PitchTypeStats.Get(ExportPitchType.Slider)?.MissPct.AsStringF0();
        public string SliderChase => PitchTypeStats.Get(ExportPitchType.Slider)?.Chase.ToString();
        public string SliderChasePct => PitchTypeStats.Get(ExportPitchType.Slider)?.ChasePct.AsStringF0();

        /// <summary>
        /// Splitter repeats the same count and rate pairs. Each rate is read directly from the
        /// entry rather than divided here, so no division by zero can arise in this class.
        /// </summary>
        public string SplitterAvg => PitchTypeStats.Get(ExportPitchType.Splitter)?.SpeedAvg.AsStringF1();
        public string SplitterTotal => PitchTypeStats.Get(ExportPitchType.Splitter)?.Count.ToString();
        public string SplitterPct => PitchTypeStats.Get(ExportPitchType.Splitter)?.Pct.AsStringF0();
        public string SplitterBall => PitchTypeStats.Get(ExportPitchType.Splitter)?.Ball.ToString();
        public string SplitterBallPct => PitchTypeStats.Get(ExportPitchType.Splitter)?.BallPct.AsStringF0();
        public string SplitterStrike => PitchTypeStats.Get(ExportPitchType.Splitter)?.Strike.ToString();
        public string SplitterStrikePct => PitchTypeStats.Get(ExportPitchType.Splitter)?.StrikePct.AsStringF0();
        public string SplitterSwing => PitchTypeStats.Get(ExportPitchType.Splitter)?.Swing.ToString();
        public string SplitterSwingPct => PitchTypeStats.Get(ExportPitchType.Splitter)?.SwingPct.AsStringF0();
        public string SplitterMiss => PitchTypeStats.Get(ExportPitchType.Splitter)?.Miss.ToString();
        public string SplitterMissPct => PitchTypeStats.Get(ExportPitchType.Splitter)?.MissPct.AsStringF0();
        public string SplitterChase => PitchTypeStats.Get(ExportPitchType.Splitter)?.Chase.ToString();
        public string SplitterChasePct => PitchTypeStats.Get(ExportPitchType.Splitter)?.ChasePct.AsStringF0();

        /// <summary>
        /// The FastballTwoSeam block uses its own key. As with FourSeam, it is separate from the
        /// plain Fastball block, which is not a total of the two.
        /// </summary>
        public string FastballTwoSeamAvg => PitchTypeStats.Get(ExportPitchType.FastballTwoSeam)?.SpeedAvg.AsStringF1();
        public string FastballTwoSeamTotal => PitchTypeStats.Get(ExportPitchType.FastballTwoSeam)?.Count.ToString();
        public string FastballTwoSeamPct => PitchTypeStats.Get(ExportPitchType.FastballTwoSeam)?.Pct.AsStringF0();
        public string FastballTwoSeamBall => PitchTypeStats.Get(ExportPitchType.FastballTwoSeam)?.Ball.ToString();
        public string FastballTwoSeamBallPct => PitchTypeStats.Get(ExportPitchType.FastballTwoSeam)?.BallPct.AsStringF0();
        public string FastballTwoSeamStrike => PitchTypeStats.Get(ExportPitchType.FastballTwoSeam)?.Strike.ToString();
        public string FastballTwoSeamStrikePct => PitchTypeStats.Get(ExportPitchType.FastballTwoSeam)?.StrikePct.AsStringF0();
        public string FastballTwoSeamSwing => PitchTypeStats.Get(ExportPitchType.FastballTwoSeam)?.Swing.ToString();
        public string FastballTwoSeamSwingPct => PitchTypeStats.Get(ExportPitchType.FastballTwoSeam)?.SwingPct.AsStringF0();
        public string FastballTwoSeamMiss => PitchTypeStats.Get(ExportPitchType.FastballTwoSeam)?.Miss.ToString();
        public string FastballTwoSeamMissPct => PitchTypeStats.Get(ExportPitchType.FastballTwoSeam)?.MissPct.AsStringF0();
        public string FastballTwoSeamChase => PitchTypeStats.Get(ExportPitchType.FastballTwoSeam)?.Chase.ToString();
        public string FastballTwoSeamChasePct => PitchTypeStats.Get(ExportPitchType.FastballTwoSeam)?.ChasePct.AsStringF0();

        /// <summary>
        /// Riseball follows the same pattern. A missing entry leaves all thirteen columns null, and
        /// a present entry with zero counts gives "0" for the counts.
        /// </summary>
        public string RiseballAvg => PitchTypeStats.Get(ExportPitchType.Riseball)?.SpeedAvg.AsStringF1();
        public string RiseballTotal => PitchTypeStats.Get(ExportPitchType.Riseball)?.Count.ToString();
        public string RiseballPct => PitchTypeStats.Get(ExportPitchType.Riseball)?.Pct.AsStringF0();
        public string RiseballBall => PitchTypeStats.Get(ExportPitchType.Riseball)?.Ball.ToString();
        public string RiseballBallPct => PitchTypeStats.Get(ExportPitchType.Riseball)?.BallPct.AsStringF0();
        public string RiseballStrike => PitchTypeStats.Get(ExportPitchType.Riseball)?.Strike.ToString();
        public string RiseballStrikePct => PitchTypeStats.Get(ExportPitchType.Riseball)?.StrikePct.AsStringF0();
        public string RiseballSwing => PitchTypeStats.Get(ExportPitchType.Riseball)?.Swing.ToString();
        public string RiseballSwingPct => PitchTypeStats.Get(ExportPitchType.Riseball)?.SwingPct.AsStringF0();
        public string RiseballMiss => PitchTypeStats.Get(ExportPitchType.Riseball)?.Miss.ToString();
        public string RiseballMissPct => PitchTypeStats.Get(ExportPitchType.Riseball)?.MissPct.AsStringF0();
        public string RiseballChase => PitchTypeStats.Get(ExportPitchType.Riseball)?.Chase.ToString();
        public string RiseballChasePct => PitchTypeStats.Get(ExportPitchType.Riseball)?.ChasePct.AsStringF0();

        /// <summary>
        /// Dropball and DropCurve share a prefix but read different keys. Each block must keep its
        /// own enum member in all thirteen lines.
        /// </summary>
        public string DropballAvg => PitchTypeStats.Get(ExportPitchType.Dropball)?.SpeedAvg.AsStringF1();
        public string DropballTotal => PitchTypeStats.Get(ExportPitchType.Dropball)?.Count.ToString();
        public string DropballPct => PitchTypeStats.Get(ExportPitchType.Dropball)?.Pct.AsStringF0();
        public string DropballBall => PitchTypeStats.Get(ExportPitchType.Dropball)?.Ball.ToString();
        public string DropballBallPct => PitchTypeStats.Get(ExportPitchType.Dropball)?.BallPct.AsStringF0();
        public string DropballStrike => PitchTypeStats.Get(ExportPitchType.Dropball)?.Strike.ToString();
        public string DropballStrikePct => PitchTypeStats.Get(ExportPitchType.Dropball)?.StrikePct.AsStringF0();
        public string DropballSwing => PitchTypeStats.Get(ExportPitchType.Dropball)?.Swing.ToString();
        public string DropballSwingPct => PitchTypeStats.Get(ExportPitchType.Dropball)?.SwingPct.AsStringF0();
        public string DropballMiss => PitchTypeStats.Get(ExportPitchType.Dropball)?.Miss.ToString();
        public string DropballMissPct => PitchTypeStats.Get(ExportPitchType.Dropball)?.MissPct.AsStringF0();
        public string DropballChase => PitchTypeStats.Get(ExportPitchType.Dropball)?.Chase.ToString();
        public string DropballChasePct => PitchTypeStats.Get(ExportPitchType.Dropball)?.ChasePct.AsStringF0();

        /// <summary>
        /// BackdoorCurve is independent of the Curveball block. Nothing here folds it into
        /// Curveball totals.
        /// </summary>
        public string BackdoorCurveAvg => PitchTypeStats.Get(ExportPitchType.BackdoorCurve)?.SpeedAvg.AsStringF1();
        public string BackdoorCurveTotal => PitchTypeStats.Get(ExportPitchType.BackdoorCurve)?.Count.ToString();
        public string BackdoorCurvePct => PitchTypeStats.Get(ExportPitchType.BackdoorCurve)?.Pct.AsStringF0();
        public string BackdoorCurveBall => PitchTypeStats.Get(ExportPitchType.BackdoorCurve)?.Ball.ToString();
        public string BackdoorCurveBallPct => PitchTypeStats.Get(ExportPitchType.BackdoorCurve)?.BallPct.AsStringF0();
        public string BackdoorCurveStrike => PitchTypeStats.Get(ExportPitchType.BackdoorCurve)?.Strike.ToString();
        public string BackdoorCurveStrikePct => PitchTypeStats.Get(ExportPitchType.BackdoorCurve)?.StrikePct.AsStringF0();
        public string BackdoorCurveSwing => PitchTypeStats.Get(ExportPitchType.BackdoorCurve)?.Swing.ToString();
        public string BackdoorCurveSwingPct => PitchTypeStats.Get(ExportPitchType.BackdoorCurve)?.SwingPct.AsStringF0();
        public string BackdoorCurveMiss => PitchTypeStats.Get(ExportPitchType.BackdoorCurve)?.Miss.ToString();
        public string BackdoorCurveMissPct => PitchTypeStats.Get(ExportPitchType.BackdoorCurve)?.MissPct.AsStringF0();
        public string BackdoorCurveChase => PitchTypeStats.Get(ExportPitchType.BackdoorCurve)?.Chase.ToString();
        public string BackdoorCurveChasePct => PitchTypeStats.Get(ExportPitchType.BackdoorCurve)?.ChasePct.AsStringF0();

        /// <summary>
        /// The DropCurve block reads ExportPitchType.DropCurve. It is unrelated to Dropball above
        /// apart from the shared start of the name.
        /// </summary>
        public string DropCurveAvg => PitchTypeStats.Get(ExportPitchType.DropCurve)?.SpeedAvg.AsStringF1();
        public string DropCurveTotal => PitchTypeStats.Get(ExportPitchType.DropCurve)?.Count.ToString();
        public string DropCurvePct => PitchTypeStats.Get(ExportPitchType.DropCurve)?.Pct.AsStringF0();
        public string DropCurveBall => PitchTypeStats.Get(ExportPitchType.DropCurve)?.Ball.ToString();
        public string DropCurveBallPct => PitchTypeStats.Get(ExportPitchType.DropCurve)?.BallPct.AsStringF0();
        public string DropCurveStrike => PitchTypeStats.Get(ExportPitchType.DropCurve)?.Strike.ToString();
        public string DropCurveStrikePct => PitchTypeStats.Get(ExportPitchType.DropCurve)?.StrikePct.AsStringF0();
        public string DropCurveSwing => PitchTypeStats.Get(ExportPitchType.DropCurve)?.Swing.ToString();
        public string DropCurveSwingPct => PitchTypeStats.Get(ExportPitchType.DropCurve)?.SwingPct.AsStringF0();
        public string DropCurveMiss => PitchTypeStats.Get(ExportPitchType.DropCurve)?.Miss.ToString();
        public string DropCurveMissPct => PitchTypeStats.Get(ExportPitchType.DropCurve)?.MissPct.AsStringF0();
        public string DropCurveChase => PitchTypeStats.Get(ExportPitchType.DropCurve)?.Chase.ToString();
        public string DropCurveChasePct => PitchTypeStats.Get(ExportPitchType.DropCurve)?.ChasePct.AsStringF0();

        /// <summary>
        /// OffSpeed has its own key and block. It is not computed here from Changeup, Curveball or
        /// any other group, so its numbers depend only on the entry stored for that key.
        /// </summary>
        public string OffSpeedAvg => PitchTypeStats.Get(ExportPitchType.OffSpeed)?.SpeedAvg.AsStringF1();
        public string OffSpeedTotal => PitchTypeStats.Get(ExportPitchType.OffSpeed)?.Count.ToString();
        public string OffSpeedPct => PitchTypeStats.Get(ExportPitchType.OffSpeed)?.Pct.AsStringF0();
        public string OffSpeedBall => PitchTypeStats.Get(ExportPitchType.OffSpeed)?.Ball.ToString();
        public string OffSpeedBallPct => PitchTypeStats.Get(ExportPitchType.OffSpeed)?.BallPct.AsStringF0();
        public string OffSpeedStrike => PitchTypeStats.Get(ExportPitchType.OffSpeed)?.Strike.ToString();
        public string OffSpeedStrikePct => PitchTypeStats.Get(ExportPitchType.OffSpeed)?.StrikePct.AsStringF0();
        public string OffSpeedSwing => PitchTypeStats.Get(ExportPitchType.OffSpeed)?.Swing.ToString();
        public string OffSpeedSwingPct => PitchTypeStats.Get(ExportPitchType.OffSpeed)?.SwingPct.AsStringF0();
        public string OffSpeedMiss => PitchTypeStats.Get(ExportPitchType.OffSpeed)?.Miss.ToString();
        public string OffSpeedMissPct => PitchTypeStats.Get(ExportPitchType.OffSpeed)?.MissPct.AsStringF0();
        public string OffSpeedChase => PitchTypeStats.Get(ExportPitchType.OffSpeed)?.Chase.ToString();
        public string OffSpeedChasePct => PitchTypeStats.Get(ExportPitchType.OffSpeed)?.ChasePct.AsStringF0();

        /// <summary>
        /// In IntentionalBallBall and IntentionalBallBallPct the group prefix is followed by the
        /// field name Ball, which gives the doubled word. Collapsing it would break the naming
        /// pattern shared with every other block.
        /// </summary>
        public string IntentionalBallAvg => PitchTypeStats.Get(ExportPitchType.IntentionalBall)?.SpeedAvg.AsStringF1();
        public string IntentionalBallTotal => PitchTypeStats.Get(ExportPitchType.IntentionalBall)?.Count.ToString();
        public string IntentionalBallPct => PitchTypeStats.Get(ExportPitchType.IntentionalBall)?.Pct.AsStringF0();
        public string IntentionalBallBall => PitchTypeStats.Get(ExportPitchType.IntentionalBall)?.Ball.ToString();
        public string IntentionalBallBallPct => PitchTypeStats.Get(ExportPitchType.IntentionalBall)?.BallPct.AsStringF0();
        public string IntentionalBallStrike => PitchTypeStats.Get(ExportPitchType.IntentionalBall)?.Strike.ToString();
        public string IntentionalBallStrikePct => PitchTypeStats.Get(ExportPitchType.IntentionalBall)?.StrikePct.AsStringF0();
        public string IntentionalBallSwing => PitchTypeStats.Get(ExportPitchType.IntentionalBall)?.Swing.ToString();
        public string IntentionalBallSwingPct => PitchTypeStats.Get(ExportPitchType.IntentionalBall)?.SwingPct.AsStringF0();
        public string IntentionalBallMiss => PitchTypeStats.Get(ExportPitchType.IntentionalBall)?.Miss.ToString();
        public string IntentionalBallMissPct => PitchTypeStats.Get(ExportPitchType.IntentionalBall)?.MissPct.AsStringF0();
        public string IntentionalBallChase => PitchTypeStats.Get(ExportPitchType.IntentionalBall)?.Chase.ToString();
        public string IntentionalBallChasePct => PitchTypeStats.Get(ExportPitchType.IntentionalBall)?.ChasePct.AsStringF0();

        /// <summary>
        /// Pitchout has a full set of thirteen properties like any other pitch type. Its Swing and
        /// Chase values come from the entry as stored.
        /// </summary>
        public string PitchoutAvg => PitchTypeStats.Get(ExportPitchType.Pitchout)?.SpeedAvg.AsStringF1();
        public string PitchoutTotal => PitchTypeStats.Get(ExportPitchType.Pitchout)?.Count.ToString();
        public string PitchoutPct => PitchTypeStats.Get(ExportPitchType.Pitchout)?.Pct.AsStringF0();
        public string PitchoutBall => PitchTypeStats.Get(ExportPitchType.Pitchout)?.Ball.ToString();
        public string PitchoutBallPct => PitchTypeStats.Get(ExportPitchType.Pitchout)?.BallPct.AsStringF0();
        public string PitchoutStrike => PitchTypeStats.Get(ExportPitchType.Pitchout)?.Strike.ToString();
        public string PitchoutStrikePct => PitchTypeStats.Get(ExportPitchType.Pitchout)?.StrikePct.AsStringF0();
        public string PitchoutSwing => PitchTypeStats.Get(ExportPitchType.Pitchout)?.Swing.ToString();
        public string PitchoutSwingPct => PitchTypeStats.Get(ExportPitchType.Pitchout)?.SwingPct.AsStringF0();
        public string PitchoutMiss => PitchTypeStats.Get(ExportPitchType.Pitchout)?.Miss.ToString();
        public string PitchoutMissPct => PitchTypeStats.Get(ExportPitchType.Pitchout)?.MissPct.AsStringF0();
        public string PitchoutChase => PitchTypeStats.Get(ExportPitchType.Pitchout)?.Chase.ToString();
        public string PitchoutChasePct => PitchTypeStats.Get(ExportPitchType.Pitchout)?.ChasePct.AsStringF0();

        /// <summary>
        /// Gyroball follows the same pattern with its own key. A collection without that entry
        /// gives null for every Gyroball column.
        /// </summary>
        public string GyroballAvg => PitchTypeStats.Get(ExportPitchType.Gyroball)?.SpeedAvg.AsStringF1();
        public string GyroballTotal => PitchTypeStats.Get(ExportPitchType.Gyroball)?.Count.ToString();
        public string GyroballPct => PitchTypeStats.Get(ExportPitchType.Gyroball)?.Pct.AsStringF0();
        public string GyroballBall => PitchTypeStats.Get(ExportPitchType.Gyroball)?.Ball.ToString();
        public string GyroballBallPct => PitchTypeStats.Get(ExportPitchType.Gyroball)?.BallPct.AsStringF0();
        public string GyroballStrike => PitchTypeStats.Get(ExportPitchType.Gyroball)?.Strike.ToString();
        public string GyroballStrikePct => PitchTypeStats.Get(ExportPitchType.Gyroball)?.StrikePct.AsStringF0();
        public string GyroballSwing => PitchTypeStats.Get(ExportPitchType.Gyroball)?.Swing.ToString();
        public string GyroballSwingPct => PitchTypeStats.Get(ExportPitchType.Gyroball)?.SwingPct.AsStringF0();
        public string GyroballMiss => PitchTypeStats.Get(ExportPitchType.Gyroball)?.Miss.ToString();
        public string GyroballMissPct => PitchTypeStats.Get(ExportPitchType.Gyroball)?.MissPct.AsStringF0();
        public string GyroballChase => PitchTypeStats.Get(ExportPitchType.Gyroball)?.Chase.ToString();
        public string GyroballChasePct => PitchTypeStats.Get(ExportPitchType.Gyroball)?.ChasePct.AsStringF0();

        /// <summary>
        /// Slurve is read separately from Slider and Curveball. No property here splits or combines
        /// it with those groups.
        /// </summary>
        public string SlurveAvg => PitchTypeStats.Get(ExportPitchType.Slurve)?.SpeedAvg.AsStringF1();
        public string SlurveTotal => PitchTypeStats.Get(ExportPitchType.Slurve)?.Count.ToString();
        public string SlurvePct => PitchTypeStats.Get(ExportPitchType.Slurve)?.Pct.AsStringF0();
        public string SlurveBall => PitchTypeStats.Get(ExportPitchType.Slurve)?.Ball.ToString();
        public string SlurveBallPct => PitchTypeStats.Get(ExportPitchType.Slurve)?.BallPct.AsStringF0();
        public string SlurveStrike => PitchTypeStats.Get(ExportPitchType.Slurve)?.Strike.ToString();
        public string SlurveStrikePct => PitchTypeStats.Get(ExportPitchType.Slurve)?.StrikePct.AsStringF0();
        public string SlurveSwing => PitchTypeStats.Get(ExportPitchType.Slurve)?.Swing.ToString();
        public string SlurveSwingPct => PitchTypeStats.Get(ExportPitchType.Slurve)?.SwingPct.AsStringF0();
        public string SlurveMiss => PitchTypeStats.Get(ExportPitchType.Slurve)?.Miss.ToString();
        public string SlurveMissPct => PitchTypeStats.Get(ExportPitchType.Slurve)?.MissPct.AsStringF0();
        public string SlurveChase => PitchTypeStats.Get(ExportPitchType.Slurve)?.Chase.ToString();
        public string SlurveChasePct => PitchTypeStats.Get(ExportPitchType.Slurve)?.ChasePct.AsStringF0();

        /// <summary>
        /// Sweeper is the last pitch-type group. After it, the result sections use a shorter
        /// two-property pattern with no speed or ball/strike fields.
        /// </summary>
        public string SweeperAvg => PitchTypeStats.Get(ExportPitchType.Sweeper)?.SpeedAvg.AsStringF1();
        public string SweeperTotal => PitchTypeStats.Get(ExportPitchType.Sweeper)?.Count.ToString();
        public string SweeperPct => PitchTypeStats.Get(ExportPitchType.Sweeper)?.Pct.AsStringF0();
        public string SweeperBall => PitchTypeStats.Get(ExportPitchType.Sweeper)?.Ball.ToString();
        public string SweeperBallPct => PitchTypeStats.Get(ExportPitchType.Sweeper)?.BallPct.AsStringF0();
        public string SweeperStrike => PitchTypeStats.Get(ExportPitchType.Sweeper)?.Strike.ToString();
        public string SweeperStrikePct => PitchTypeStats.Get(ExportPitchType.Sweeper)?.StrikePct.AsStringF0();
        public string SweeperSwing => PitchTypeStats.Get(ExportPitchType.Sweeper)?.Swing.ToString();
        public string SweeperSwingPct => PitchTypeStats.Get(ExportPitchType.Sweeper)?.SwingPct.AsStringF0();
        public string SweeperMiss => PitchTypeStats.Get(ExportPitchType.Sweeper)?.Miss.ToString();
        public string SweeperMissPct => PitchTypeStats.Get(ExportPitchType.Sweeper)?.MissPct.AsStringF0();
        public string SweeperChase => PitchTypeStats.Get(ExportPitchType.Sweeper)?.Chase.ToString();
        public string SweeperChasePct => PitchTypeStats.Get(ExportPitchType.Sweeper)?.ChasePct.AsStringF0();

        // Pitch Result Stats properties
        public string PitchResultOverallTotal => PitchResultStats.Get(ExportPitchResult.Overall)?.Count.ToString();
        /// <summary>
        /// Result sections expose only Count and Pct, and both names end in Total even for the
        /// rate. The rate goes through the same AsStringF0 helper as the pitch-type percentages.
        /// </summary>
        public string PitchResultOverallTotalPct => PitchResultStats.Get(ExportPitchResult.Overall)?.Pct.AsStringF0();

        /// <summary>
        /// PitchResult Unknown is a separate key in a separate collection from the pitch-type
        /// Unknown group. The two are never compared or combined here.
        /// </summary>
        public string PitchResultUnknownTotal => PitchResultStats.Get(ExportPitchResult.Unknown)?.Count.ToString();
        public string PitchResultUnknownTotalPct => PitchResultStats.Get(ExportPitchResult.Unknown)?.Pct.AsStringF0();

        /// <summary>
        /// PitchResultBallTotal reads ExportPitchResult.Ball from PitchResultStats, not the Ball
        /// field of any pitch-type entry such as OverallBall. Nothing here checks that these two
        /// ball counts agree.
        /// </summary>
        public string PitchResultBallTotal => PitchResultStats.Get(ExportPitchResult.Ball)?.Count.ToString();
        public string PitchResultBallTotalPct => PitchResultStats.Get(ExportPitchResult.Ball)?.Pct.AsStringF0();

        /// <summary>
        /// The "Bip" column names read ExportPitchResult.Bip. Renaming either side
        /// independently breaks the link between the column and the value.
        /// </summary>
        public string PitchResultBipTotal => PitchResultStats.Get(ExportPitchResult.Bip)?.Count.ToString();
        /// <summary>
        /// The Pct for this key follows the same rule as the count above it. A null lookup yields
        /// null, so this pair is either both present or both null for a given collection.
        /// </summary>
        public string PitchResultBipTotalPct => PitchResultStats.Get(ExportPitchResult.Bip)?.Pct.AsStringF0();

        /// <summary>
        /// Foul is a plain lookup. Foul counts are not added to any strike property in this class.
        /// </summary>
        public string PitchResultFoulTotal => PitchResultStats.Get(ExportPitchResult.Foul)?.Count.ToString();
        public string PitchResultFoulTotalPct => PitchResultStats.Get(ExportPitchResult.Foul)?.Pct.AsStringF0();

        /// <summary>
        /// Swinging and taken strikes are separate keys with no combined strike property in this
        /// section. OverallStrike above comes from PitchTypeStats instead.
        /// </summary>
        public string PitchResultStrikeSwingingTotal => PitchResultStats.Get(ExportPitchResult.StrikeSwinging)?.Count.ToString();
        public string PitchResultStrikeSwingingTotalPct => PitchResultStats.Get(ExportPitchResult.StrikeSwinging)?.Pct.AsStringF0();

        /// <summary>
        /// StrikeTaken is read independently of StrikeSwinging. Any total of the two must be formed
        /// by the consumer, since no property here adds them.
        /// </summary>
        public string PitchResultStrikeTakenTotal => PitchResultStats.Get(ExportPitchResult.StrikeTaken)?.Count.ToString();
        public string PitchResultStrikeTakenTotalPct => PitchResultStats.Get(ExportPitchResult.StrikeTaken)?.Pct.AsStringF0();

        // Bip Type Stats properties
        public string BipTypeOverallTotal => BipTypeStats.Get(ExportBipType.Overall)?.Count.ToString();
        /// <summary>
        /// BipTypeOverallTotalPct reads the rate stored on the Overall entry. It is not set to a
        /// fixed value here, so it shows whatever that entry holds.
        /// </summary>
        public string BipTypeOverallTotalPct => BipTypeStats.Get(ExportBipType.Overall)?.Pct.AsStringF0();

        /// <summary>
        /// BipType None and Unknown are distinct keys. This class keeps them in separate columns
        /// and merges neither into Overall.
        /// </summary>
        public string BipTypeNoneTotal => BipTypeStats.Get(ExportBipType.None)?.Count.ToString();
        public string BipTypeNoneTotalPct => BipTypeStats.Get(ExportBipType.None)?.Pct.AsStringF0();

        public string BipTypeUnknownTotal => BipTypeStats.Get(ExportBipType.Unknown)?.Count.ToString();
        public string BipTypeUnknownTotalPct => BipTypeStats.Get(ExportBipType.Unknown)?.Pct.AsStringF0();

        /// <summary>
        /// Each bip type pair makes two Get calls with the same key. A stat entry with Count 7
        /// gives BipTypeBuntTotal "7" and passes its Pct through AsStringF0.
        /// </summary>
        public string BipTypeBuntTotal => BipTypeStats.Get(ExportBipType.Bunt)?.Count.ToString();
        public string BipTypeBuntTotalPct => BipTypeStats.Get(ExportBipType.Bunt)?.Pct.AsStringF0();

        /// <summary>
        /// FlyBall, GroundBall and LineDrive are independent lookups. Nothing here checks that the
        /// type counts add up to the Overall entry.
        /// </summary>
        public string BipTypeFlyBallTotal => BipTypeStats.Get(ExportBipType.FlyBall)?.Count.ToString();
        public string BipTypeFlyBallTotalPct => BipTypeStats.Get(ExportBipType.FlyBall)?.Pct.AsStringF0();

        public string BipTypeGroundBallTotal => BipTypeStats.Get(ExportBipType.GroundBall)?.Count.ToString();
        public string BipTypeGroundBallTotalPct => BipTypeStats.Get(ExportBipType.GroundBall)?.Pct.AsStringF0();

        public string BipTypeLineDriveTotal => BipTypeStats.Get(ExportBipType.LineDrive)?.Count.ToString();
        public string BipTypeLineDriveTotalPct => BipTypeStats.Get(ExportBipType.LineDrive)?.Pct.AsStringF0();

        /// <summary>
        /// Popup is a separate key from FlyBall. Each has its own entry, and neither is counted
        /// inside the other by this class.
        /// </summary>
        public string BipTypePopupTotal => BipTypeStats.Get(ExportBipType.Popup)?.Count.ToString();
        public string BipTypePopupTotalPct => BipTypeStats.Get(ExportBipType.Popup)?.Pct.AsStringF0();

        /// <summary>
        /// Flare is the last bip type key. A collection with no Flare entry gives null for both
        /// properties while the other bip types still resolve.
        /// </summary>
        public string BipTypeFlareTotal => BipTypeStats.Get(ExportBipType.Flare)?.Count.ToString();
        public string BipTypeFlareTotalPct => BipTypeStats.Get(ExportBipType.Flare)?.Pct.AsStringF0();

        // Bip Result Stats properties
        public string BipResultOverallTotal => BipResultStats.Get(ExportBipResult.Overall)?.Count.ToString();
        /// <summary>
        /// The Overall bip result rate comes from its entry like any other key. It is not derived
        /// from BasicStatsBIP.
        /// </summary>
        public string BipResultOverallTotalPct => BipResultStats.Get(ExportBipResult.Overall)?.Pct.AsStringF0();

        /// <summary>
        /// BipSafe and BipOut are read as their own keys. They are not summed here from Single,
        /// Double, FieldError or the out results below.
        /// </summary>
        public string BipResultBipSafeTotal => BipResultStats.Get(ExportBipResult.BipSafe)?.Count.ToString();
        public string BipResultBipSafeTotalPct => BipResultStats.Get(ExportBipResult.BipSafe)?.Pct.AsStringF0();

        /// <summary>
        /// The Double result count is separate from BasicStatsDouble, which comes from the basic
        /// record. The two are never cross-checked.
        /// </summary>
        public string BipResultDoubleTotal => BipResultStats.Get(ExportBipResult.Double)?.Count.ToString();
        public string BipResultDoubleTotalPct => BipResultStats.Get(ExportBipResult.Double)?.Pct.AsStringF0();

        /// <summary>
        /// FieldError is a direct lookup. Its count is independent of BasicStatsROE, though both
        /// describe reaching base on an error.
        /// </summary>
        public string BipResultFieldErrorTotal => BipResultStats.Get(ExportBipResult.FieldError)?.Count.ToString();
        public string BipResultFieldErrorTotalPct => BipResultStats.Get(ExportBipResult.FieldError)?.Pct.AsStringF0();

        /// <summary>
        /// HomeRun here comes from BipResultStats, while BasicStatsHR comes from BasicPlayerStats.
        /// Different sources can give different numbers.
        /// </summary>
        public string BipResultHomeRunTotal => BipResultStats.Get(ExportBipResult.HomeRun)?.Count.ToString();
        public string BipResultHomeRunTotalPct => BipResultStats.Get(ExportBipResult.HomeRun)?.Pct.AsStringF0();

        public string BipResultSingleTotal => BipResultStats.Get(ExportBipResult.Single)?.Count.ToString();
        public string BipResultSingleTotalPct => BipResultStats.Get(ExportBipResult.Single)?.Pct.AsStringF0();

        public string BipResultTripleTotal => BipResultStats.Get(ExportBipResult.Triple)?.Count.ToString();
        public string BipResultTripleTotalPct => BipResultStats.Get(ExportBipResult.Triple)?.Pct.AsStringF0();

        /// <summary>
        /// This property name says FieldersChoiceSafe but passes ExportBipResult.FieldersChoice.
        /// Searching for the enum member name alone will not find this column, so keep both names
        /// in mind when renaming.
        /// </summary>
        public string BipResultFieldersChoiceSafeTotal => BipResultStats.Get(ExportBipResult.FieldersChoice)?.Count.ToString();
        public string BipResultFieldersChoiceSafeTotalPct => BipResultStats.Get(ExportBipResult.FieldersChoice)?.Pct.AsStringF0();

        public string BipResultBipOutTotal => BipResultStats.Get(ExportBipResult.BipOut)?.Count.ToString();
        public string BipResultBipOutTotalPct => BipResultStats.Get(ExportBipResult.BipOut)?.Pct.AsStringF0();

        /// <summary>
        /// DoublePlay and TriplePlay are separate keys. StrikeoutDoublePlay is a third key with its
        /// own pair below.
        /// </summary>
        public string BipResultDoublePlayTotal => BipResultStats.Get(ExportBipResult.DoublePlay)?.Count.ToString();
        public string BipResultDoublePlayTotalPct => BipResultStats.Get(ExportBipResult.DoublePlay)?.Pct.AsStringF0();

        /// <summary>
        /// FieldersChoiceOut names the enum member exactly, unlike the safe fielder's choice pair
        /// above. The two pairs read different entries.
        /// </summary>
        public string BipResultFieldersChoiceOutTotal => BipResultStats.Get(ExportBipResult.FieldersChoiceOut)?.Count.ToString();
        public string BipResultFieldersChoiceOutTotalPct => BipResultStats.Get(ExportBipResult.FieldersChoiceOut)?.Pct.AsStringF0();

        /// <summary>
        /// Out is its own key, distinct from BipOut, RunnerOut and the play results. This class
        /// treats each as an independent entry.
        /// </summary>
        public string BipResultOutTotal => BipResultStats.Get(ExportBipResult.Out)?.Count.ToString();
        public string BipResultOutTotalPct => BipResultStats.Get(ExportBipResult.Out)?.Pct.AsStringF0();

        /// <summary>
        /// SacrificeBunt and SacrificeFly here come from BipResultStats. BasicStatsSH and
        /// BasicStatsSF come from the basic record, and nothing compares them.
        /// </summary>
        public string BipResultSacrificeBuntTotal => BipResultStats.Get(ExportBipResult.SacrificeBunt)?.Count.ToString();
        public string BipResultSacrificeBuntTotalPct => BipResultStats.Get(ExportBipResult.SacrificeBunt)?.Pct.AsStringF0();

        public string BipResultSacrificeFlyTotal => BipResultStats.Get(ExportBipResult.SacrificeFly)?.Count.ToString();
        public string BipResultSacrificeFlyTotalPct => BipResultStats.Get(ExportBipResult.SacrificeFly)?.Pct.AsStringF0();

        public string BipResultTriplePlayTotal => BipResultStats.Get(ExportBipResult.TriplePlay)?.Count.ToString();
        public string BipResultTriplePlayTotalPct => BipResultStats.Get(ExportBipResult.TriplePlay)?.Pct.AsStringF0();

        /// <summary>
        /// RunnerOut is a plain lookup like the others. Its Pct uses the same AsStringF0 helper as
        /// every result rate.
        /// </summary>
        public string BipResultRunnerOutTotal => BipResultStats.Get(ExportBipResult.RunnerOut)?.Count.ToString();
        public string BipResultRunnerOutTotalPct => BipResultStats.Get(ExportBipResult.RunnerOut)?.Pct.AsStringF0();

        /// <summary>
        /// The property spells StrikeOut with a capital O, while the enum member is
        /// StrikeoutDoublePlay. A case-sensitive search on one spelling misses the other.
        /// </summary>
        public string BipResultStrikeOutDoublePlayTotal => BipResultStats.Get(ExportBipResult.StrikeoutDoublePlay)?.Count.ToString();
        public string BipResultStrikeOutDoublePlayTotalPct => BipResultStats.Get(ExportBipResult.StrikeoutDoublePlay)?.Pct.AsStringF0();

        /// <summary>
        /// In this section Unknown is the last key rather than following Overall as in the other
        /// sections. Its lookup and null handling are the same.
        /// </summary>
        public string BipResultUnknownTotal => BipResultStats.Get(ExportBipResult.Unknown)?.Count.ToString();
        public string BipResultUnknownTotalPct => BipResultStats.Get(ExportBipResult.Unknown)?.Pct.AsStringF0();

        // Non-Bip Result Stats properties
        public string NonBipResultOverallTotal => NonBipResultStats.Get(ExportNonBipResult.Overall)?.Count.ToString();
        /// <summary>
        /// NonBip Overall uses the same two-property pattern. A null lookup yields null for both
        /// the count and the rate.
        /// </summary>
        public string NonBipResultOverallTotalPct => NonBipResultStats.Get(ExportNonBipResult.Overall)?.Pct.AsStringF0();

        /// <summary>
        /// NonBip Unknown has no link to the Unknown keys in the other four collections. Each
        /// section keeps its own Unknown entry.
        /// </summary>
        public string NonBipResultUnknownTotal => NonBipResultStats.Get(ExportNonBipResult.Unknown)?.Count.ToString();
        public string NonBipResultUnknownTotalPct => NonBipResultStats.Get(ExportNonBipResult.Unknown)?.Pct.AsStringF0();

        /// <summary>
        /// Interference is a direct lookup. No basic stat property mirrors it, so this pair is its
        /// only output.
        /// </summary>
        public string NonBipResultInterferenceTotal => NonBipResultStats.Get(ExportNonBipResult.Interference)?.Count.ToString();
        public string NonBipResultInterferenceTotalPct => NonBipResultStats.Get(ExportNonBipResult.Interference)?.Pct.AsStringF0();

        /// <summary>
        /// HitByPitch from NonBipResultStats and BasicStatsHBP from the basic record are two
        /// sources. Nothing checks that they match.
        /// </summary>
        public string NonBipResultHitByPitchTotal => NonBipResultStats.Get(ExportNonBipResult.HitByPitch)?.Count.ToString();
        public string NonBipResultHitByPitchTotalPct => NonBipResultStats.Get(ExportNonBipResult.HitByPitch)?.Pct.AsStringF0();

        /// <summary>
        /// IntentionalWalk here and BasicStatsIBB come from different places. Neither is derived
        /// from the other.
        /// </summary>
        public string NonBipResultIntentionalWalkTotal => NonBipResultStats.Get(ExportNonBipResult.IntentionalWalk)?.Count.ToString();
        public string NonBipResultIntentionalWalkTotalPct => NonBipResultStats.Get(ExportNonBipResult.IntentionalWalk)?.Pct.AsStringF0();

        /// <summary>
        /// Strikeout is read from NonBipResultStats, separate from BasicStatsK. The two counts can
        /// differ if their sources differ.
        /// </summary>
        public string NonBipResultStrikeoutTotal => NonBipResultStats.Get(ExportNonBipResult.Strikeout)?.Count.ToString();
        public string NonBipResultStrikeoutTotalPct => NonBipResultStats.Get(ExportNonBipResult.Strikeout)?.Pct.AsStringF0();

        /// <summary>
        /// Walk is the non-bip walk entry. It is not adjusted for IntentionalWalk, and it is not
        /// compared with BasicStatsBB.
        /// </summary>
        public string NonBipResultWalkTotal => NonBipResultStats.Get(ExportNonBipResult.Walk)?.Count.ToString();
        public string NonBipResultWalkTotalPct => NonBipResultStats.Get(ExportNonBipResult.Walk)?.Pct.AsStringF0();

        /// <summary>
        /// BatterOutOfBox is the last non-bip key. A collection without it gives null for both
        /// properties and leaves the other results unaffected.
        /// </summary>
        public string NonBipResultBatterOutOfBoxTotal => NonBipResultStats.Get(ExportNonBipResult.BatterOutOfBox)?.Count.ToString();
        public string NonBipResultBatterOutOfBoxTotalPct => NonBipResultStats.Get(ExportNonBipResult.BatterOutOfBox)?.Pct.AsStringF0();

    }
}
