/*
 * Defines the CsvHelper column layout for exporting BatballPlayerStatsEntity records: each mapped
 * property gets a header text through Name and a column position through Index. Every position
 * comes from one running counter that each Map call reads and then advances, so column order is
 * exactly the order of the Map calls below. The isBaseball flag passed to the constructor adds or
 * drops whole 13-column pitch-type groups. A skipped group never advances the counter, so the
 * columns after it close up with no gap. The layout has 392 columns when the flag is true and 314
 * when it is false.
 */
using CsvHelper.Configuration;
using Pelberia.Baseball.Data.DataExport.PlayerStats;

namespace Pelberia.Baseball.Data.DataExport;

/// <summary>
/// All mappings are made in the constructor and nothing else here shapes the layout. A property of
/// BatballPlayerStatsEntity that is not mapped for the chosen variant has no column in that layout.
/// For example, the Cutter properties are absent when isBaseball is false, and the Riseball
/// properties are absent when it is true.
/// </summary>
public sealed class BatballPlayerStatsExportMap : ClassMap<BatballPlayerStatsEntity>
{
    /// <summary>
    /// The flag is read only while the constructor runs, so it fixes the column set for the life of
    /// the instance. With true, the cutter, forkball, four-seam, knuckle curve, sinker, slider,
    /// splitter, two-seam, gyroball, slurve and sweeper groups are mapped. With false, the
    /// riseball, dropball, backdoor curve, drop curve and off-speed groups are mapped instead.
    /// Because the constructor needs this argument, callers build the map themselves, and exporting
    /// both layouts takes two instances.
    /// </summary>
    public BatballPlayerStatsExportMap(bool isBaseball)
    {
        // This is the running column position, and it starts at 1, so the first mapped column gets
        // index 1. Each Index(i++) hands over the current value and then adds one. The pitches
        // column therefore takes 1 and leaves i at 2 for games. Inserting, removing or moving any
        // Map call shifts every later column by one.
        var i = 1;
        // The first 22 columns, indices 1 to 22, are the basic batting stats. They come before
        // every conditional block, so their positions are the same in both layouts.
        Map(m => m.BasicStatsCount).Name("pitches").Index(i++);
        Map(m => m.BasicStatsGames).Name("games").Index(i++);
        // The header comes from Name and not from the property, so BasicStatsBF is written under
        // plateAppearances. Renaming the property leaves the file unchanged, while editing this
        // string changes the header text in every export.
        Map(m => m.BasicStatsBF).Name("plateAppearances").Index(i++);
        Map(m => m.BasicStatsAB).Name("atBats").Index(i++);
        Map(m => m.BasicStatsBIP).Name("ballsInPlay").Index(i++);
        Map(m => m.BasicStatsH).Name("hits").Index(i++);
        Map(m => m.BasicStatsSingle).Name("singles").Index(i++);
        Map(m => m.BasicStatsDouble).Name("doubles").Index(i++);
        Map(m => m.BasicStatsTriple).Name("triples").Index(i++);
        Map(m => m.BasicStatsHR).Name("homeRuns").Index(i++);
        // Here the header keeps the short upper-case form RBI, unlike the spelled-out camelCase
        // headers around it, and the column lands at index 11.
        Map(m => m.BasicStatsRBI).Name("RBI").Index(i++);
        Map(m => m.BasicStatsROE).Name("reachedOnError").Index(i++);
        Map(m => m.BasicStatsBB).Name("walks").Index(i++);
        // intentionalWalks, at index 14, is a different property from the
        // NonBipResultIntentionalWalkTotal column near the end of the layout. Each has its own
        // header, and the two can carry different values.
        Map(m => m.BasicStatsIBB).Name("intentionalWalks").Index(i++);
        Map(m => m.BasicStatsK).Name("strikeouts").Index(i++);
        Map(m => m.BasicStatsHBP).Name("hitByPitch").Index(i++);
        Map(m => m.BasicStatsSH).Name("sacrificeHits").Index(i++);
        Map(m => m.BasicStatsSF).Name("sacrificeFlys").Index(i++);
        // AVG, OBP, SLG and OPS take indices 19 to 22, after the 18 count columns. OPS at 22
        // leaves i at 23 for the first pitch-type column.
        Map(m => m.BasicStatsAVG).Name("AVG").Index(i++);
        Map(m => m.BasicStatsOBP).Name("OBP").Index(i++);
        Map(m => m.BasicStatsSLG).Name("SLG").Index(i++);
        Map(m => m.BasicStatsOPS).Name("OPS").Index(i++);
        // The pitch-type section starts at index 23. Each pitch type adds 13 columns in a fixed
        // order: AVG, Total, Total%, then Ball, Strike, Swing, Miss and Chase, each followed by
        // its own % column. The Pct property is paired with a header ending in Total%, not Pct.
        // Overall takes 23 to 35 in both layouts.
        Map(m => m.OverallAvg).Name("pitchTypeOverallAVG").Index(i++);
        Map(m => m.OverallTotal).Name("pitchTypeOverallTotal").Index(i++);
        Map(m => m.OverallPct).Name("pitchTypeOverallTotal%").Index(i++);
        Map(m => m.OverallBall).Name("pitchTypeOverallBall").Index(i++);
        Map(m => m.OverallBallPct).Name("pitchTypeOverallBall%").Index(i++);
        Map(m => m.OverallStrike).Name("pitchTypeOverallStrike").Index(i++);
        Map(m => m.OverallStrikePct).Name("pitchTypeOverallStrike%").Index(i++);
        Map(m => m.OverallSwing).Name("pitchTypeOverallSwing").Index(i++);
        Map(m => m.OverallSwingPct).Name("pitchTypeOverallSwing%").Index(i++);
        Map(m => m.OverallMiss).Name("pitchTypeOverallMiss").Index(i++);
        Map(m => m.OverallMissPct).Name("pitchTypeOverallMiss%").Index(i++);
        Map(m => m.OverallChase).Name("pitchTypeOverallChase").Index(i++);
        Map(m => m.OverallChasePct).Name("pitchTypeOverallChase%").Index(i++);
        // The None group takes 36 to 48 in both layouts. It uses the same 13-column pattern as
        // Overall, differing only in the property prefix and the header prefix.
        Map(m => m.NoneAvg).Name("pitchTypeNoneAVG").Index(i++);
        Map(m => m.NoneTotal).Name("pitchTypeNoneTotal").Index(i++);
        Map(m => m.NonePct).Name("pitchTypeNoneTotal%").Index(i++);
        Map(m => m.NoneBall).Name("pitchTypeNoneBall").Index(i++);
        Map(m => m.NoneBallPct).Name("pitchTypeNoneBall%").Index(i++);
        Map(m => m.NoneStrike).Name("pitchTypeNoneStrike").Index(i++);
        Map(m => m.NoneStrikePct).Name("pitchTypeNoneStrike%").Index(i++);
        Map(m => m.NoneSwing).Name("pitchTypeNoneSwing").Index(i++);
        Map(m => m.NoneSwingPct).Name("pitchTypeNoneSwing%").Index(i++);
        Map(m => m.NoneMiss).Name("pitchTypeNoneMiss").Index(i++);
        Map(m => m.NoneMissPct).Name("pitchTypeNoneMiss%").Index(i++);
        Map(m => m.NoneChase).Name("pitchTypeNoneChase").Index(i++);
        Map(m => m.NoneChasePct).Name("pitchTypeNoneChase%").Index(i++);
        // The Unknown group takes 49 to 61 in both layouts.
        Map(m => m.UnknownAvg).Name("pitchTypeUnknownAVG").Index(i++);
        Map(m => m.UnknownTotal).Name("pitchTypeUnknownTotal").Index(i++);
        Map(m => m.UnknownPct).Name("pitchTypeUnknownTotal%").Index(i++);
        Map(m => m.UnknownBall).Name("pitchTypeUnknownBall").Index(i++);
        Map(m => m.UnknownBallPct).Name("pitchTypeUnknownBall%").Index(i++);
        Map(m => m.UnknownStrike).Name("pitchTypeUnknownStrike").Index(i++);
        Map(m => m.UnknownStrikePct).Name("pitchTypeUnknownStrike%").Index(i++);
        Map(m => m.UnknownSwing).Name("pitchTypeUnknownSwing").Index(i++);
        Map(m => m.UnknownSwingPct).Name("pitchTypeUnknownSwing%").Index(i++);
        Map(m => m.UnknownMiss).Name("pitchTypeUnknownMiss").Index(i++);
        Map(m => m.UnknownMissPct).Name("pitchTypeUnknownMiss%").Index(i++);
        Map(m => m.UnknownChase).Name("pitchTypeUnknownChase").Index(i++);
        Map(m => m.UnknownChasePct).Name("pitchTypeUnknownChase%").Index(i++);
        // The Changeup group takes 62 to 74 in both layouts.
        Map(m => m.ChangeupAvg).Name("pitchTypeChangeupAVG").Index(i++);
        Map(m => m.ChangeupTotal).Name("pitchTypeChangeupTotal").Index(i++);
        Map(m => m.ChangeupPct).Name("pitchTypeChangeupTotal%").Index(i++);
        Map(m => m.ChangeupBall).Name("pitchTypeChangeupBall").Index(i++);
        Map(m => m.ChangeupBallPct).Name("pitchTypeChangeupBall%").Index(i++);
        Map(m => m.ChangeupStrike).Name("pitchTypeChangeupStrike").Index(i++);
        Map(m => m.ChangeupStrikePct).Name("pitchTypeChangeupStrike%").Index(i++);
        Map(m => m.ChangeupSwing).Name("pitchTypeChangeupSwing").Index(i++);
        Map(m => m.ChangeupSwingPct).Name("pitchTypeChangeupSwing%").Index(i++);
        Map(m => m.ChangeupMiss).Name("pitchTypeChangeupMiss").Index(i++);
        Map(m => m.ChangeupMissPct).Name("pitchTypeChangeupMiss%").Index(i++);
        Map(m => m.ChangeupChase).Name("pitchTypeChangeupChase").Index(i++);
        Map(m => m.ChangeupChasePct).Name("pitchTypeChangeupChase%").Index(i++);
        // The Curveball group takes 75 to 87 in both layouts. It is the last pitch-type group
        // whose position never depends on the flag, so i is 88 when the first conditional block is
        // reached.
        Map(m => m.CurveballAvg).Name("pitchTypeCurveballAVG").Index(i++);
        Map(m => m.CurveballTotal).Name("pitchTypeCurveballTotal").Index(i++);
        Map(m => m.CurveballPct).Name("pitchTypeCurveballTotal%").Index(i++);
        Map(m => m.CurveballBall).Name("pitchTypeCurveballBall").Index(i++);
        Map(m => m.CurveballBallPct).Name("pitchTypeCurveballBall%").Index(i++);
        Map(m => m.CurveballStrike).Name("pitchTypeCurveballStrike").Index(i++);
        Map(m => m.CurveballStrikePct).Name("pitchTypeCurveballStrike%").Index(i++);
        Map(m => m.CurveballSwing).Name("pitchTypeCurveballSwing").Index(i++);
        Map(m => m.CurveballSwingPct).Name("pitchTypeCurveballSwing%").Index(i++);
        Map(m => m.CurveballMiss).Name("pitchTypeCurveballMiss").Index(i++);
        Map(m => m.CurveballMissPct).Name("pitchTypeCurveballMiss%").Index(i++);
        Map(m => m.CurveballChase).Name("pitchTypeCurveballChase").Index(i++);
        Map(m => m.CurveballChasePct).Name("pitchTypeCurveballChase%").Index(i++);
        
        // Cutter is mapped only when isBaseball is true, at 88 to 100. When the flag is false the
        // block is skipped and i stays at 88, so Eephus takes 88 to 100 instead. From here on, the
        // same header sits at different indices in the two layouts.
        if (isBaseball)
        {
            Map(m => m.CutterAvg).Name("pitchTypeCutterAVG").Index(i++);
            Map(m => m.CutterTotal).Name("pitchTypeCutterTotal").Index(i++);
            Map(m => m.CutterPct).Name("pitchTypeCutterTotal%").Index(i++);
            Map(m => m.CutterBall).Name("pitchTypeCutterBall").Index(i++);
            Map(m => m.CutterBallPct).Name("pitchTypeCutterBall%").Index(i++);
            Map(m => m.CutterStrike).Name("pitchTypeCutterStrike").Index(i++);
            Map(m => m.CutterStrikePct).Name("pitchTypeCutterStrike%").Index(i++);
            Map(m => m.CutterSwing).Name("pitchTypeCutterSwing").Index(i++);
            Map(m => m.CutterSwingPct).Name("pitchTypeCutterSwing%").Index(i++);
            Map(m => m.CutterMiss).Name("pitchTypeCutterMiss").Index(i++);
            Map(m => m.CutterMissPct).Name("pitchTypeCutterMiss%").Index(i++);
            Map(m => m.CutterChase).Name("pitchTypeCutterChase").Index(i++);
            Map(m => m.CutterChasePct).Name("pitchTypeCutterChase%").Index(i++);
        }
        
        
        
        // The Eephus group is unconditional but shifted: it takes 101 to 113 when isBaseball is
        // true and 88 to 100 when false. The 13-column difference equals the one skipped Cutter
        // group.
        Map(m => m.EephusAvg).Name("pitchTypeEephusAVG").Index(i++);
        Map(m => m.EephusTotal).Name("pitchTypeEephusTotal").Index(i++);
        Map(m => m.EephusPct).Name("pitchTypeEephusTotal%").Index(i++);
        Map(m => m.EephusBall).Name("pitchTypeEephusBall").Index(i++);
        Map(m => m.EephusBallPct).Name("pitchTypeEephusBall%").Index(i++);
        Map(m => m.EephusStrike).Name("pitchTypeEephusStrike").Index(i++);
        Map(m => m.EephusStrikePct).Name("pitchTypeEephusStrike%").Index(i++);
        Map(m => m.EephusSwing).Name("pitchTypeEephusSwing").Index(i++);
        Map(m => m.EephusSwingPct).Name("pitchTypeEephusSwing%").Index(i++);
        Map(m => m.EephusMiss).Name("pitchTypeEephusMiss").Index(i++);
        Map(m => m.EephusMissPct).Name("pitchTypeEephusMiss%").Index(i++);
        Map(m => m.EephusChase).Name("pitchTypeEephusChase").Index(i++);
        Map(m => m.EephusChasePct).Name("pitchTypeEephusChase%").Index(i++);
        
        
        
        // The Fastball group takes 114 to 126 when isBaseball is true and 101 to 113 when false.
        // Its properties are separate from the FastballFourSeam and FastballTwoSeam groups. Those
        // two are mapped only for baseball and are placed elsewhere in the order.
        Map(m => m.FastballAvg).Name("pitchTypeFastballAVG").Index(i++);
        Map(m => m.FastballTotal).Name("pitchTypeFastballTotal").Index(i++);
        Map(m => m.FastballPct).Name("pitchTypeFastballTotal%").Index(i++);
        Map(m => m.FastballBall).Name("pitchTypeFastballBall").Index(i++);
        Map(m => m.FastballBallPct).Name("pitchTypeFastballBall%").Index(i++);
        Map(m => m.FastballStrike).Name("pitchTypeFastballStrike").Index(i++);
        Map(m => m.FastballStrikePct).Name("pitchTypeFastballStrike%").Index(i++);
        Map(m => m.FastballSwing).Name("pitchTypeFastballSwing").Index(i++);
        Map(m => m.FastballSwingPct).Name("pitchTypeFastballSwing%").Index(i++);
        Map(m => m.FastballMiss).Name("pitchTypeFastballMiss").Index(i++);
        Map(m => m.FastballMissPct).Name("pitchTypeFastballMiss%").Index(i++);
        Map(m => m.FastballChase).Name("pitchTypeFastballChase").Index(i++);
        Map(m => m.FastballChasePct).Name("pitchTypeFastballChase%").Index(i++);
        
        
        // This second baseball-only run holds forkball, four-seam fastball and knuckle curve, 39
        // columns at 127 to 165. When the flag is false, the whole run is skipped and i stays at
        // 114 for Knuckleball.
        if (isBaseball)
        {
            Map(m => m.ForkballAvg).Name("pitchTypeForkballAVG").Index(i++);
            Map(m => m.ForkballTotal).Name("pitchTypeForkballTotal").Index(i++);
            Map(m => m.ForkballPct).Name("pitchTypeForkballTotal%").Index(i++);
            Map(m => m.ForkballBall).Name("pitchTypeForkballBall").Index(i++);
            Map(m => m.ForkballBallPct).Name("pitchTypeForkballBall%").Index(i++);
            Map(m => m.ForkballStrike).Name("pitchTypeForkballStrike").Index(i++);
            Map(m => m.ForkballStrikePct).Name("pitchTypeForkballStrike%").Index(i++);
            Map(m => m.ForkballSwing).Name("pitchTypeForkballSwing").Index(i++);
            Map(m => m.ForkballSwingPct).Name("pitchTypeForkballSwing%").Index(i++);
            Map(m => m.ForkballMiss).Name("pitchTypeForkballMiss").Index(i++);
            Map(m => m.ForkballMissPct).Name("pitchTypeForkballMiss%").Index(i++);
            Map(m => m.ForkballChase).Name("pitchTypeForkballChase").Index(i++);
            Map(m => m.ForkballChasePct).Name("pitchTypeForkballChase%").Index(i++);   
        
            // The FastballFourSeam group takes 140 to 152. It sits between forkball and knuckle
            // curve rather than next to Fastball, because column order follows the order of these
            // calls and not any grouping by name.
            Map(m => m.FastballFourSeamAvg).Name("pitchTypeFastballFourSeamAVG").Index(i++);
            Map(m => m.FastballFourSeamTotal).Name("pitchTypeFastballFourSeamTotal").Index(i++);
            Map(m => m.FastballFourSeamPct).Name("pitchTypeFastballFourSeamTotal%").Index(i++);
            Map(m => m.FastballFourSeamBall).Name("pitchTypeFastballFourSeamBall").Index(i++);
            Map(m => m.FastballFourSeamBallPct).Name("pitchTypeFastballFourSeamBall%").Index(i++);
            Map(m => m.FastballFourSeamStrike).Name("pitchTypeFastballFourSeamStrike").Index(i++);
            Map(m => m.FastballFourSeamStrikePct).Name("pitchTypeFastballFourSeamStrike%").Index(i++);
            Map(m => m.FastballFourSeamSwing).Name("pitchTypeFastballFourSeamSwing").Index(i++);
            Map(m => m.FastballFourSeamSwingPct).Name("pitchTypeFastballFourSeamSwing%").Index(i++);
            Map(m => m.FastballFourSeamMiss).Name("pitchTypeFastballFourSeamMiss").Index(i++);
            Map(m => m.FastballFourSeamMissPct).Name("pitchTypeFastballFourSeamMiss%").Index(i++);
            Map(m => m.FastballFourSeamChase).Name("pitchTypeFastballFourSeamChase").Index(i++);
            Map(m => m.FastballFourSeamChasePct).Name("pitchTypeFastballFourSeamChase%").Index(i++);
        
            // The KnuckleCurve group takes 153 to 165, which leaves i at 166. It is a different
            // property set from the Knuckleball group that follows, even though the headers share
            // the pitchTypeKnuckle prefix.
            Map(m => m.KnuckleCurveAvg).Name("pitchTypeKnuckleCurveAVG").Index(i++);
            Map(m => m.KnuckleCurveTotal).Name("pitchTypeKnuckleCurveTotal").Index(i++);
            Map(m => m.KnuckleCurvePct).Name("pitchTypeKnuckleCurveTotal%").Index(i++);
            Map(m => m.KnuckleCurveBall).Name("pitchTypeKnuckleCurveBall").Index(i++);
            Map(m => m.KnuckleCurveBallPct).Name("pitchTypeKnuckleCurveBall%").Index(i++);
            Map(m => m.KnuckleCurveStrike).Name("pitchTypeKnuckleCurveStrike").Index(i++);
            Map(m => m.KnuckleCurveStrikePct).Name("pitchTypeKnuckleCurveStrike%").Index(i++);
            Map(m => m.KnuckleCurveSwing).Name("pitchTypeKnuckleCurveSwing").Index(i++);
            Map(m => m.KnuckleCurveSwingPct).Name("pitchTypeKnuckleCurveSwing%").Index(i++);
            Map(m => m.KnuckleCurveMiss).Name("pitchTypeKnuckleCurveMiss").Index(i++);
            Map(m => m.KnuckleCurveMissPct).Name("pitchTypeKnuckleCurveMiss%").Index(i++);
            Map(m => m.KnuckleCurveChase).Name("pitchTypeKnuckleCurveChase").Index(i++);
            Map(m => m.KnuckleCurveChasePct).Name("pitchTypeKnuckleCurveChase%").Index(i++);
        }
        
        // The Knuckleball group takes 166 to 178 when isBaseball is true and 114 to 126 when
        // false. In the false case it follows Fastball directly, because both baseball-only blocks
        // above were skipped.
        Map(m => m.KnuckleballAvg).Name("pitchTypeKnuckleballAVG").Index(i++);
        Map(m => m.KnuckleballTotal).Name("pitchTypeKnuckleballTotal").Index(i++);
        Map(m => m.KnuckleballPct).Name("pitchTypeKnuckleballTotal%").Index(i++);
        Map(m => m.KnuckleballBall).Name("pitchTypeKnuckleballBall").Index(i++);
        Map(m => m.KnuckleballBallPct).Name("pitchTypeKnuckleballBall%").Index(i++);
        Map(m => m.KnuckleballStrike).Name("pitchTypeKnuckleballStrike").Index(i++);
        Map(m => m.KnuckleballStrikePct).Name("pitchTypeKnuckleballStrike%").Index(i++);
        Map(m => m.KnuckleballSwing).Name("pitchTypeKnuckleballSwing").Index(i++);
        Map(m => m.KnuckleballSwingPct).Name("pitchTypeKnuckleballSwing%").Index(i++);
        Map(m => m.KnuckleballMiss).Name("pitchTypeKnuckleballMiss").Index(i++);
        Map(m => m.KnuckleballMissPct).Name("pitchTypeKnuckleballMiss%").Index(i++);
        Map(m => m.KnuckleballChase).Name("pitchTypeKnuckleballChase").Index(i++);
        Map(m => m.KnuckleballChasePct).Name("pitchTypeKnuckleballChase%").Index(i++);
        
        // The Screwball group takes 179 to 191 when isBaseball is true and 127 to 139 when false.
        // After it, i is 192 or 140, the starting point for whichever of the next two blocks runs.
        Map(m => m.ScrewballAvg).Name("pitchTypeScrewballAVG").Index(i++);
        Map(m => m.ScrewballTotal).Name("pitchTypeScrewballTotal").Index(i++);
        Map(m => m.ScrewballPct).Name("pitchTypeScrewballTotal%").Index(i++);
        Map(m => m.ScrewballBall).Name("pitchTypeScrewballBall").Index(i++);
        Map(m => m.ScrewballBallPct).Name("pitchTypeScrewballBall%").Index(i++);
        Map(m => m.ScrewballStrike).Name("pitchTypeScrewballStrike").Index(i++);
        Map(m => m.ScrewballStrikePct).Name("pitchTypeScrewballStrike%").Index(i++);
        Map(m => m.ScrewballSwing).Name("pitchTypeScrewballSwing").Index(i++);
        Map(m => m.ScrewballSwingPct).Name("pitchTypeScrewballSwing%").Index(i++);
        Map(m => m.ScrewballMiss).Name("pitchTypeScrewballMiss").Index(i++);
        Map(m => m.ScrewballMissPct).Name("pitchTypeScrewballMiss%").Index(i++);
        Map(m => m.ScrewballChase).Name("pitchTypeScrewballChase").Index(i++);
        Map(m => m.ScrewballChasePct).Name("pitchTypeScrewballChase%").Index(i++);
        
        
        // This third baseball-only run holds sinker, slider, splitter and two-seam fastball, 52
        // columns at 192 to 243. Sinker takes 192 to 204 and slider 205 to 217.
        if (isBaseball)
        {
            Map(m => m.SinkerAvg).Name("pitchTypeSinkerAVG").Index(i++);
            Map(m => m.SinkerTotal).Name("pitchTypeSinkerTotal").Index(i++);
            Map(m => m.SinkerPct).Name("pitchTypeSinkerTotal%").Index(i++);
            Map(m => m.SinkerBall).Name("pitchTypeSinkerBall").Index(i++);
            Map(m => m.SinkerBallPct).Name("pitchTypeSinkerBall%").Index(i++);
            Map(m => m.SinkerStrike).Name("pitchTypeSinkerStrike").Index(i++);
            Map(m => m.SinkerStrikePct).Name("pitchTypeSinkerStrike%").Index(i++);
            Map(m => m.SinkerSwing).Name("pitchTypeSinkerSwing").Index(i++);
            Map(m => m.SinkerSwingPct).Name("pitchTypeSinkerSwing%").Index(i++);
            Map(m => m.SinkerMiss).Name("pitchTypeSinkerMiss").Index(i++);
            Map(m => m.SinkerMissPct).Name("pitchTypeSinkerMiss%").Index(i++);
            Map(m => m.SinkerChase).Name("pitchTypeSinkerChase").Index(i++);
            Map(m => m.SinkerChasePct).Name("pitchTypeSinkerChase%").Index(i++);
        
            Map(m => m.SliderAvg).Name("pitchTypeSliderAVG").Index(i++);
            Map(m => m.SliderTotal).Name("pitchTypeSliderTotal").Index(i++);
            Map(m => m.SliderPct).Name("pitchTypeSliderTotal%").Index(i++);
            Map(m => m.SliderBall).Name("pitchTypeSliderBall").Index(i++);
            Map(m => m.SliderBallPct).Name("pitchTypeSliderBall%").Index(i++);
            Map(m => m.SliderStrike).Name("pitchTypeSliderStrike").Index(i++);
            Map(m => m.SliderStrikePct).Name("pitchTypeSliderStrike%").Index(i++);
            Map(m => m.SliderSwing).Name("pitchTypeSliderSwing").Index(i++);
            Map(m => m.SliderSwingPct).Name("pitchTypeSliderSwing%").Index(i++);
            Map(m => m.SliderMiss).Name("pitchTypeSliderMiss").Index(i++);
            Map(m => m.SliderMissPct).Name("pitchTypeSliderMiss%").Index(i++);
            Map(m => m.SliderChase).Name("pitchTypeSliderChase").Index(i++);
            Map(m => m.SliderChasePct).Name("pitchTypeSliderChase%").Index(i++);
        
            // The Splitter group takes 218 to 230, and the two-seam group after it takes 231 to
            // 243. When isBaseball is true, that leaves i at 244 for the intentional-ball group,
            // because the next block is skipped.
            Map(m => m.SplitterAvg).Name("pitchTypeSplitterAVG").Index(i++);
            Map(m => m.SplitterTotal).Name("pitchTypeSplitterTotal").Index(i++);
            Map(m => m.SplitterPct).Name("pitchTypeSplitterTotal%").Index(i++);
            Map(m => m.SplitterBall).Name("pitchTypeSplitterBall").Index(i++);
            Map(m => m.SplitterBallPct).Name("pitchTypeSplitterBall%").Index(i++);
            Map(m => m.SplitterStrike).Name("pitchTypeSplitterStrike").Index(i++);
            Map(m => m.SplitterStrikePct).Name("pitchTypeSplitterStrike%").Index(i++);
            Map(m => m.SplitterSwing).Name("pitchTypeSplitterSwing").Index(i++);
            Map(m => m.SplitterSwingPct).Name("pitchTypeSplitterSwing%").Index(i++);
            Map(m => m.SplitterMiss).Name("pitchTypeSplitterMiss").Index(i++);
            Map(m => m.SplitterMissPct).Name("pitchTypeSplitterMiss%").Index(i++);
            Map(m => m.SplitterChase).Name("pitchTypeSplitterChase").Index(i++);
            Map(m => m.SplitterChasePct).Name("pitchTypeSplitterChase%").Index(i++);
        
            Map(m => m.FastballTwoSeamAvg).Name("pitchTypeFastballTwoSeamAVG").Index(i++);
            Map(m => m.FastballTwoSeamTotal).Name("pitchTypeFastballTwoSeamTotal").Index(i++);
            Map(m => m.FastballTwoSeamPct).Name("pitchTypeFastballTwoSeamTotal%").Index(i++);
            Map(m => m.FastballTwoSeamBall).Name("pitchTypeFastballTwoSeamBall").Index(i++);
            Map(m => m.FastballTwoSeamBallPct).Name("pitchTypeFastballTwoSeamBall%").Index(i++);
            Map(m => m.FastballTwoSeamStrike).Name("pitchTypeFastballTwoSeamStrike").Index(i++);
            Map(m => m.FastballTwoSeamStrikePct).Name("pitchTypeFastballTwoSeamStrike%").Index(i++);
            Map(m => m.FastballTwoSeamSwing).Name("pitchTypeFastballTwoSeamSwing").Index(i++);
            Map(m => m.FastballTwoSeamSwingPct).Name("pitchTypeFastballTwoSeamSwing%").Index(i++);
            Map(m => m.FastballTwoSeamMiss).Name("pitchTypeFastballTwoSeamMiss").Index(i++);
            Map(m => m.FastballTwoSeamMissPct).Name("pitchTypeFastballTwoSeamMiss%").Index(i++);
            Map(m => m.FastballTwoSeamChase).Name("pitchTypeFastballTwoSeamChase").Index(i++);
            Map(m => m.FastballTwoSeamChasePct).Name("pitchTypeFastballTwoSeamChase%").Index(i++);
        }
        
        
        // This is the only block gated on the flag being false. Since the block before it is gated
        // on true, exactly one of the two runs is mapped at this point. With true, i goes straight
        // from 244 to the intentional-ball group. With false, these five groups, 65 columns, take
        // 140 to 204.
        if (!isBaseball)
        {
            // The Riseball group takes 140 to 152, the indices that the forkball and four-seam
            // groups occupy in the baseball layout. Reading by position across the two layouts
            // would mix these columns up; only the headers tell them apart.
            Map(m => m.RiseballAvg).Name("pitchTypeRiseballAVG").Index(i++);
            Map(m => m.RiseballTotal).Name("pitchTypeRiseballTotal").Index(i++);
            Map(m => m.RiseballPct).Name("pitchTypeRiseballTotal%").Index(i++);
            Map(m => m.RiseballBall).Name("pitchTypeRiseballBall").Index(i++);
            Map(m => m.RiseballBallPct).Name("pitchTypeRiseballBall%").Index(i++);
            Map(m => m.RiseballStrike).Name("pitchTypeRiseballStrike").Index(i++);
            Map(m => m.RiseballStrikePct).Name("pitchTypeRiseballStrike%").Index(i++);
            Map(m => m.RiseballSwing).Name("pitchTypeRiseballSwing").Index(i++);
            Map(m => m.RiseballSwingPct).Name("pitchTypeRiseballSwing%").Index(i++);
            Map(m => m.RiseballMiss).Name("pitchTypeRiseballMiss").Index(i++);
            Map(m => m.RiseballMissPct).Name("pitchTypeRiseballMiss%").Index(i++);
            Map(m => m.RiseballChase).Name("pitchTypeRiseballChase").Index(i++);
            Map(m => m.RiseballChasePct).Name("pitchTypeRiseballChase%").Index(i++);
            
            // The Dropball group takes 153 to 165. It is a separate property set from DropCurve,
            // which follows at 179 to 191 after the backdoor curve group at 166 to 178.
            Map(m => m.DropballAvg).Name("pitchTypeDropballAVG").Index(i++);
            Map(m => m.DropballTotal).Name("pitchTypeDropballTotal").Index(i++);
            Map(m => m.DropballPct).Name("pitchTypeDropballTotal%").Index(i++);
            Map(m => m.DropballBall).Name("pitchTypeDropballBall").Index(i++);
            Map(m => m.DropballBallPct).Name("pitchTypeDropballBall%").Index(i++);
            Map(m => m.DropballStrike).Name("pitchTypeDropballStrike").Index(i++);
            Map(m => m.DropballStrikePct).Name("pitchTypeDropballStrike%").Index(i++);
            Map(m => m.DropballSwing).Name("pitchTypeDropballSwing").Index(i++);
            Map(m => m.DropballSwingPct).Name("pitchTypeDropballSwing%").Index(i++);
            Map(m => m.DropballMiss).Name("pitchTypeDropballMiss").Index(i++);
            Map(m => m.DropballMissPct).Name("pitchTypeDropballMiss%").Index(i++);
            Map(m => m.DropballChase).Name("pitchTypeDropballChase").Index(i++);
            Map(m => m.DropballChasePct).Name("pitchTypeDropballChase%").Index(i++);
            
            Map(m => m.BackdoorCurveAvg).Name("pitchTypeBackdoorCurveAVG").Index(i++);
            Map(m => m.BackdoorCurveTotal).Name("pitchTypeBackdoorCurveTotal").Index(i++);
            Map(m => m.BackdoorCurvePct).Name("pitchTypeBackdoorCurveTotal%").Index(i++);
            Map(m => m.BackdoorCurveBall).Name("pitchTypeBackdoorCurveBall").Index(i++);
            Map(m => m.BackdoorCurveBallPct).Name("pitchTypeBackdoorCurveBall%").Index(i++);
            Map(m => m.BackdoorCurveStrike).Name("pitchTypeBackdoorCurveStrike").Index(i++);
            Map(m => m.BackdoorCurveStrikePct).Name("pitchTypeBackdoorCurveStrike%").Index(i++);
            Map(m => m.BackdoorCurveSwing).Name("pitchTypeBackdoorCurveSwing").Index(i++);
            Map(m => m.BackdoorCurveSwingPct).Name("pitchTypeBackdoorCurveSwing%").Index(i++);
            Map(m => m.BackdoorCurveMiss).Name("pitchTypeBackdoorCurveMiss").Index(i++);
            Map(m => m.BackdoorCurveMissPct).Name("pitchTypeBackdoorCurveMiss%").Index(i++);
            Map(m => m.BackdoorCurveChase).Name("pitchTypeBackdoorCurveChase").Index(i++);
            Map(m => m.BackdoorCurveChasePct).Name("pitchTypeBackdoorCurveChase%").Index(i++);
            
            Map(m => m.DropCurveAvg).Name("pitchTypeDropCurveAVG").Index(i++);
            Map(m => m.DropCurveTotal).Name("pitchTypeDropCurveTotal").Index(i++);
            Map(m => m.DropCurvePct).Name("pitchTypeDropCurveTotal%").Index(i++);
            Map(m => m.DropCurveBall).Name("pitchTypeDropCurveBall").Index(i++);
            Map(m => m.DropCurveBallPct).Name("pitchTypeDropCurveBall%").Index(i++);
            Map(m => m.DropCurveStrike).Name("pitchTypeDropCurveStrike").Index(i++);
            Map(m => m.DropCurveStrikePct).Name("pitchTypeDropCurveStrike%").Index(i++);
            Map(m => m.DropCurveSwing).Name("pitchTypeDropCurveSwing").Index(i++);
            Map(m => m.DropCurveSwingPct).Name("pitchTypeDropCurveSwing%").Index(i++);
            Map(m => m.DropCurveMiss).Name("pitchTypeDropCurveMiss").Index(i++);
            Map(m => m.DropCurveMissPct).Name("pitchTypeDropCurveMiss%").Index(i++);
            Map(m => m.DropCurveChase).Name("pitchTypeDropCurveChase").Index(i++);
            Map(m => m.DropCurveChasePct).Name("pitchTypeDropCurveChase%").Index(i++);
            
            // The OffSpeed group takes 192 to 204 and closes this run, leaving i at 205 for the
            // intentional-ball group.
            Map(m => m.OffSpeedAvg).Name("pitchTypeOffSpeedAVG").Index(i++);
            Map(m => m.OffSpeedTotal).Name("pitchTypeOffSpeedTotal").Index(i++);
            Map(m => m.OffSpeedPct).Name("pitchTypeOffSpeedTotal%").Index(i++);
            Map(m => m.OffSpeedBall).Name("pitchTypeOffSpeedBall").Index(i++);
            Map(m => m.OffSpeedBallPct).Name("pitchTypeOffSpeedBall%").Index(i++);
            Map(m => m.OffSpeedStrike).Name("pitchTypeOffSpeedStrike").Index(i++);
            Map(m => m.OffSpeedStrikePct).Name("pitchTypeOffSpeedStrike%").Index(i++);
            Map(m => m.OffSpeedSwing).Name("pitchTypeOffSpeedSwing").Index(i++);
            Map(m => m.OffSpeedSwingPct).Name("pitchTypeOffSpeedSwing%").Index(i++);
            Map(m => m.OffSpeedMiss).Name("pitchTypeOffSpeedMiss").Index(i++);
            Map(m => m.OffSpeedMissPct).Name("pitchTypeOffSpeedMiss%").Index(i++);
            Map(m => m.OffSpeedChase).Name("pitchTypeOffSpeedChase").Index(i++);
            Map(m => m.OffSpeedChasePct).Name("pitchTypeOffSpeedChase%").Index(i++);
        }
        
        
        
        // The IntentionalBall group takes 244 to 256 when isBaseball is true and 205 to 217 when
        // false. Its headers contain Ball twice because the IntentionalBall prefix is followed by
        // the Ball metric, giving pitchTypeIntentionalBallBall and pitchTypeIntentionalBallBall%.
        Map(m => m.IntentionalBallAvg).Name("pitchTypeIntentionalBallAVG").Index(i++);
        Map(m => m.IntentionalBallTotal).Name("pitchTypeIntentionalBallTotal").Index(i++);
        Map(m => m.IntentionalBallPct).Name("pitchTypeIntentionalBallTotal%").Index(i++);
        Map(m => m.IntentionalBallBall).Name("pitchTypeIntentionalBallBall").Index(i++);
        Map(m => m.IntentionalBallBallPct).Name("pitchTypeIntentionalBallBall%").Index(i++);
        Map(m => m.IntentionalBallStrike).Name("pitchTypeIntentionalBallStrike").Index(i++);
        Map(m => m.IntentionalBallStrikePct).Name("pitchTypeIntentionalBallStrike%").Index(i++);
        Map(m => m.IntentionalBallSwing).Name("pitchTypeIntentionalBallSwing").Index(i++);
        Map(m => m.IntentionalBallSwingPct).Name("pitchTypeIntentionalBallSwing%").Index(i++);
        Map(m => m.IntentionalBallMiss).Name("pitchTypeIntentionalBallMiss").Index(i++);
        Map(m => m.IntentionalBallMissPct).Name("pitchTypeIntentionalBallMiss%").Index(i++);
        Map(m => m.IntentionalBallChase).Name("pitchTypeIntentionalBallChase").Index(i++);  
        Map(m => m.IntentionalBallChasePct).Name("pitchTypeIntentionalBallChase%").Index(i++); 
        
        
        // The Pitchout group takes 257 to 269 when isBaseball is true and 218 to 230 when false.
        // In the false case it is the last pitch-type group, leaving i at 231.
        Map(m => m.PitchoutAvg).Name("pitchTypePitchoutAVG").Index(i++);
        Map(m => m.PitchoutTotal).Name("pitchTypePitchoutTotal").Index(i++);
        Map(m => m.PitchoutPct).Name("pitchTypePitchoutTotal%").Index(i++);
        Map(m => m.PitchoutBall).Name("pitchTypePitchoutBall").Index(i++);
        Map(m => m.PitchoutBallPct).Name("pitchTypePitchoutBall%").Index(i++);
        Map(m => m.PitchoutStrike).Name("pitchTypePitchoutStrike").Index(i++);
        Map(m => m.PitchoutStrikePct).Name("pitchTypePitchoutStrike%").Index(i++);
        Map(m => m.PitchoutSwing).Name("pitchTypePitchoutSwing").Index(i++);
        Map(m => m.PitchoutSwingPct).Name("pitchTypePitchoutSwing%").Index(i++);
        Map(m => m.PitchoutMiss).Name("pitchTypePitchoutMiss").Index(i++);
        Map(m => m.PitchoutMissPct).Name("pitchTypePitchoutMiss%").Index(i++);
        Map(m => m.PitchoutChase).Name("pitchTypePitchoutChase").Index(i++);
        Map(m => m.PitchoutChasePct).Name("pitchTypePitchoutChase%").Index(i++);
        
        // This last baseball-only run holds gyroball, slurve and sweeper, 39 columns at 270 to
        // 308. Gyroball takes 270 to 282. Baseball-only pitch types are thus split across four
        // separate blocks, interleaved with the shared groups.
        if (isBaseball)
        {
            Map(m => m.GyroballAvg).Name("pitchTypeGyroballAVG").Index(i++);
            Map(m => m.GyroballTotal).Name("pitchTypeGyroballTotal").Index(i++);
            Map(m => m.GyroballPct).Name("pitchTypeGyroballTotal%").Index(i++);
            Map(m => m.GyroballBall).Name("pitchTypeGyroballBall").Index(i++);
            Map(m => m.GyroballBallPct).Name("pitchTypeGyroballBall%").Index(i++);
            Map(m => m.GyroballStrike).Name("pitchTypeGyroballStrike").Index(i++);
            Map(m => m.GyroballStrikePct).Name("pitchTypeGyroballStrike%").Index(i++);
            Map(m => m.GyroballSwing).Name("pitchTypeGyroballSwing").Index(i++);
            Map(m => m.GyroballSwingPct).Name("pitchTypeGyroballSwing%").Index(i++);
            Map(m => m.GyroballMiss).Name("pitchTypeGyroballMiss").Index(i++);
            Map(m => m.GyroballMissPct).Name("pitchTypeGyroballMiss%").Index(i++);
            Map(m => m.GyroballChase).Name("pitchTypeGyroballChase").Index(i++);
            Map(m => m.GyroballChasePct).Name("pitchTypeGyroballChase%").Index(i++);   
        
            // The Slurve group takes 283 to 295, and Sweeper follows at 296 to 308. That leaves i
            // at 309 when isBaseball is true.
            Map(m => m.SlurveAvg).Name("pitchTypeSlurveAVG").Index(i++);
            Map(m => m.SlurveTotal).Name("pitchTypeSlurveTotal").Index(i++);
            Map(m => m.SlurvePct).Name("pitchTypeSlurveTotal%").Index(i++);
            Map(m => m.SlurveBall).Name("pitchTypeSlurveBall").Index(i++);
            Map(m => m.SlurveBallPct).Name("pitchTypeSlurveBall%").Index(i++);
            Map(m => m.SlurveStrike).Name("pitchTypeSlurveStrike").Index(i++);
            Map(m => m.SlurveStrikePct).Name("pitchTypeSlurveStrike%").Index(i++);
            Map(m => m.SlurveSwing).Name("pitchTypeSlurveSwing").Index(i++);
            Map(m => m.SlurveSwingPct).Name("pitchTypeSlurveSwing%").Index(i++);
            Map(m => m.SlurveMiss).Name("pitchTypeSlurveMiss").Index(i++);
            Map(m => m.SlurveMissPct).Name("pitchTypeSlurveMiss%").Index(i++);
            Map(m => m.SlurveChase).Name("pitchTypeSlurveChase").Index(i++);
            Map(m => m.SlurveChasePct).Name("pitchTypeSlurveChase%").Index(i++);
            
            Map(m => m.SweeperAvg).Name("pitchTypeSweeperAVG").Index(i++);
            Map(m => m.SweeperTotal).Name("pitchTypeSweeperTotal").Index(i++);
            Map(m => m.SweeperPct).Name("pitchTypeSweeperTotal%").Index(i++);
            Map(m => m.SweeperBall).Name("pitchTypeSweeperBall").Index(i++);
            Map(m => m.SweeperBallPct).Name("pitchTypeSweeperBall%").Index(i++);
            Map(m => m.SweeperStrike).Name("pitchTypeSweeperStrike").Index(i++);
            Map(m => m.SweeperStrikePct).Name("pitchTypeSweeperStrike%").Index(i++);
            Map(m => m.SweeperSwing).Name("pitchTypeSweeperSwing").Index(i++);
            Map(m => m.SweeperSwingPct).Name("pitchTypeSweeperSwing%").Index(i++);
            Map(m => m.SweeperMiss).Name("pitchTypeSweeperMiss").Index(i++);
            Map(m => m.SweeperMissPct).Name("pitchTypeSweeperMiss%").Index(i++);
            Map(m => m.SweeperChase).Name("pitchTypeSweeperChase").Index(i++);
            Map(m => m.SweeperChasePct).Name("pitchTypeSweeperChase%").Index(i++);
        }
        
        
        
        // The outcome section starts here, at index 309 when isBaseball is true and 231 when
        // false. Every mapping from here on is unconditional and comes as a count followed by its
        // % column. The section is 84 columns, or 42 pairs, in both layouts, so the two layouts
        // differ by exactly the 78 pitch-type columns.
        Map(m => m.PitchResultOverallTotal).Name("pitchResultOverallTotal").Index(i++);
        Map(m => m.PitchResultOverallTotalPct).Name("pitchResultOverallTotal%").Index(i++);
        Map(m => m.PitchResultUnknownTotal).Name("pitchResultUnknownTotal").Index(i++);
        Map(m => m.PitchResultUnknownTotalPct).Name("pitchResultUnknownTotal%").Index(i++);
        Map(m => m.PitchResultBallTotal).Name("pitchResultBallTotal").Index(i++);
        Map(m => m.PitchResultBallTotalPct).Name("pitchResultBallTotal%").Index(i++);
        // The pitch-result pairs cover overall, unknown, ball, ball in play, foul, swinging strike
        // and taken strike, 14 columns in all. The Bip pair at 315 and 316 in the baseball layout
        // counts pitch results. It is separate from the BasicStatsBIP column at index 5.
        Map(m => m.PitchResultBipTotal).Name("pitchResultBipTotal").Index(i++);
        Map(m => m.PitchResultBipTotalPct).Name("pitchResultBipTotal%").Index(i++);
        Map(m => m.PitchResultFoulTotal).Name("pitchResultFoulTotal").Index(i++);
        Map(m => m.PitchResultFoulTotalPct).Name("pitchResultFoulTotal%").Index(i++);
        Map(m => m.PitchResultStrikeSwingingTotal).Name("pitchResultStrikeSwingingTotal").Index(i++);
        Map(m => m.PitchResultStrikeSwingingTotalPct).Name("pitchResultStrikeSwingingTotal%").Index(i++);
        Map(m => m.PitchResultStrikeTakenTotal).Name("pitchResultStrikeTakenTotal").Index(i++);
        Map(m => m.PitchResultStrikeTakenTotalPct).Name("pitchResultStrikeTakenTotal%").Index(i++);
        // The batted-ball type pairs start here, at 323 when isBaseball is true and 245 when
        // false. The seven pitch-result pairs before them account for 14 columns. Headers use
        // upper-case BIP where the properties use Bip.
        Map(m => m.BipTypeOverallTotal).Name("BIPTypeOverallTotal").Index(i++);
        Map(m => m.BipTypeOverallTotalPct).Name("BIPTypeOverallTotal%").Index(i++);
        Map(m => m.BipTypeNoneTotal).Name("BIPTypeNoneTotal").Index(i++);
        Map(m => m.BipTypeNoneTotalPct).Name("BIPTypeNoneTotal%").Index(i++);
        Map(m => m.BipTypeUnknownTotal).Name("BIPTypeUnknownTotal").Index(i++);
        Map(m => m.BipTypeUnknownTotalPct).Name("BIPTypeUnknownTotal%").Index(i++);
        // The batted-ball types run through bunt, fly ball, ground ball, line drive, popup and
        // flare. Together with overall, none and unknown that makes nine pairs, ending at 340 when
        // isBaseball is true and 262 when false.
        Map(m => m.BipTypeBuntTotal).Name("BIPTypeBuntTotal").Index(i++);
        Map(m => m.BipTypeBuntTotalPct).Name("BIPTypeBuntTotal%").Index(i++);
        Map(m => m.BipTypeFlyBallTotal).Name("BIPTypeFlyBallTotal").Index(i++);
        Map(m => m.BipTypeFlyBallTotalPct).Name("BIPTypeFlyBallTotal%").Index(i++);
        Map(m => m.BipTypeGroundBallTotal).Name("BIPTypeGroundBallTotal").Index(i++);
        Map(m => m.BipTypeGroundBallTotalPct).Name("BIPTypeGroundBallTotal%").Index(i++);
        Map(m => m.BipTypeLineDriveTotal).Name("BIPTypeLineDriveTotal").Index(i++);
        Map(m => m.BipTypeLineDriveTotalPct).Name("BIPTypeLineDriveTotal%").Index(i++);
        Map(m => m.BipTypePopupTotal).Name("BIPTypePopupTotal").Index(i++);
        Map(m => m.BipTypePopupTotalPct).Name("BIPTypePopupTotal%").Index(i++);
        Map(m => m.BipTypeFlareTotal).Name("BIPTypeFlareTotal").Index(i++);
        Map(m => m.BipTypeFlareTotalPct).Name("BIPTypeFlareTotal%").Index(i++);
        // The ball-in-play result pairs start at 341 when isBaseball is true and 263 when false.
        // From the next line, headers insert a BIPSafe or BIPOut level that the property names
        // lack. BipResultDoubleTotal, for example, is written as BIPResultBIPSafeDoubleTotal.
        Map(m => m.BipResultOverallTotal).Name("BIPResultOverallTotal").Index(i++);
        Map(m => m.BipResultOverallTotalPct).Name("BIPResultOverallTotal%").Index(i++);
        // This BIPSafe pair is followed by double, field error, home run, single, triple and
        // fielders' choice safe. Each of those headers extends BIPResultBIPSafe, while its
        // property name skips the Safe part.
        Map(m => m.BipResultBipSafeTotal).Name("BIPResultBIPSafeTotal").Index(i++);
        Map(m => m.BipResultBipSafeTotalPct).Name("BIPResultBIPSafeTotal%").Index(i++);
        Map(m => m.BipResultDoubleTotal).Name("BIPResultBIPSafeDoubleTotal").Index(i++);
        Map(m => m.BipResultDoubleTotalPct).Name("BIPResultBIPSafeDoubleTotal%").Index(i++);
        Map(m => m.BipResultFieldErrorTotal).Name("BIPResultBIPSafeFieldErrorTotal").Index(i++);
        Map(m => m.BipResultFieldErrorTotalPct).Name("BIPResultBIPSafeFieldErrorTotal%").Index(i++);
        Map(m => m.BipResultHomeRunTotal).Name("BIPResultBIPSafeHomeRunTotal").Index(i++);
        Map(m => m.BipResultHomeRunTotalPct).Name("BIPResultBIPSafeHomeRunTotal%").Index(i++);
        Map(m => m.BipResultSingleTotal).Name("BIPResultBIPSafeSingleTotal").Index(i++);
        Map(m => m.BipResultSingleTotalPct).Name("BIPResultBIPSafeSingleTotal%").Index(i++);
        Map(m => m.BipResultTripleTotal).Name("BIPResultBIPSafeTripleTotal").Index(i++);
        Map(m => m.BipResultTripleTotalPct).Name("BIPResultBIPSafeTripleTotal%").Index(i++);
        Map(m => m.BipResultFieldersChoiceSafeTotal).Name("BIPResultBIPSafeFieldersChoiceSafeTotal").Index(i++);
        Map(m => m.BipResultFieldersChoiceSafeTotalPct).Name("BIPResultBIPSafeFieldersChoiceSafeTotal%").Index(i++);
        // The BIPOut pair starts at 357 when isBaseball is true and 279 when false. The nine
        // BIPSafe-level pairs before it start at 341 and take 16 columns. The headers that follow,
        // down to strikeout double play, extend BIPResultBIPOut.
        Map(m => m.BipResultBipOutTotal).Name("BIPResultBIPOutTotal").Index(i++);
        Map(m => m.BipResultBipOutTotalPct).Name("BIPResultBIPOutTotal%").Index(i++);
        // This double-play pair belongs to the BIPOut level. It is a different property from the
        // BipResultDoubleTotal pair under BIPSafe, although both headers contain Double.
        Map(m => m.BipResultDoublePlayTotal).Name("BIPResultBIPOutDoublePlayTotal").Index(i++);
        Map(m => m.BipResultDoublePlayTotalPct).Name("BIPResultBIPOutDoublePlayTotal%").Index(i++);
        Map(m => m.BipResultFieldersChoiceOutTotal).Name("BIPResultBIPOutFieldersChoiceOutTotal").Index(i++);
        Map(m => m.BipResultFieldersChoiceOutTotalPct).Name("BIPResultBIPOutFieldersChoiceOutTotal%").Index(i++);
        Map(m => m.BipResultOutTotal).Name("BIPResultBIPOutOutTotal").Index(i++);
        Map(m => m.BipResultOutTotalPct).Name("BIPResultBIPOutOutTotal%").Index(i++);
        Map(m => m.BipResultSacrificeBuntTotal).Name("BIPResultBIPOutSacrificeBuntTotal").Index(i++);
        Map(m => m.BipResultSacrificeBuntTotalPct).Name("BIPResultBIPOutSacrificeBuntTotal%").Index(i++);
        Map(m => m.BipResultSacrificeFlyTotal).Name("BIPResultBIPOutSacrificeFlyTotal").Index(i++);
        Map(m => m.BipResultSacrificeFlyTotalPct).Name("BIPResultBIPOutSacrificeFlyTotal%").Index(i++);
        Map(m => m.BipResultTriplePlayTotal).Name("BIPResultBIPOutTriplePlayTotal").Index(i++);
        Map(m => m.BipResultTriplePlayTotalPct).Name("BIPResultBIPOutTriplePlayTotal%").Index(i++);
        Map(m => m.BipResultRunnerOutTotal).Name("BIPResultBIPOutRunnerOutTotal").Index(i++);
        Map(m => m.BipResultRunnerOutTotalPct).Name("BIPResultBIPOutRunnerOutTotal%").Index(i++);
        // The strikeout double play pair is the last one at the BIPOut level. Its header also
        // carries the BIPOut prefix, even though the property name has none.
        Map(m => m.BipResultStrikeOutDoublePlayTotal).Name("BIPResultBIPOutStrikeOutDoublePlayTotal").Index(i++);
        Map(m => m.BipResultStrikeOutDoublePlayTotalPct).Name("BIPResultBIPOutStrikeOutDoublePlayTotal%").Index(i++);
        // The unknown ball-in-play result sits outside both the BIPSafe and the BIPOut levels. Its
        // header goes straight from BIPResult to Unknown.
        Map(m => m.BipResultUnknownTotal).Name("BIPResultUnknownTotal").Index(i++);
        Map(m => m.BipResultUnknownTotalPct).Name("BIPResultUnknownTotal%").Index(i++);
        // The non-ball-in-play pairs start at 377 when isBaseball is true and 299 when false,
        // after the 18 ball-in-play result pairs. These headers begin with lower-case nonBIP,
        // unlike the upper-case BIP headers above.
        Map(m => m.NonBipResultOverallTotal).Name("nonBIPResultOverallTotal").Index(i++);
        Map(m => m.NonBipResultOverallTotalPct).Name("nonBIPResultOverallTotal%").Index(i++);
        Map(m => m.NonBipResultUnknownTotal).Name("nonBIPResultUnknownTotal").Index(i++);
        Map(m => m.NonBipResultUnknownTotalPct).Name("nonBIPResultUnknownTotal%").Index(i++);
        Map(m => m.NonBipResultInterferenceTotal).Name("nonBIPResultInterferenceTotal").Index(i++);
        Map(m => m.NonBipResultInterferenceTotalPct).Name("nonBIPResultInterferenceTotal%").Index(i++);
        Map(m => m.NonBipResultHitByPitchTotal).Name("nonBIPResultHitByPitchTotal").Index(i++);
        Map(m => m.NonBipResultHitByPitchTotalPct).Name("nonBIPResultHitByPitchTotal%").Index(i++);
        Map(m => m.NonBipResultIntentionalWalkTotal).Name("nonBIPResultIntentionalWalkTotal").Index(i++);
        Map(m => m.NonBipResultIntentionalWalkTotalPct).Name("nonBIPResultIntentionalWalkTotal%").Index(i++);
        Map(m => m.NonBipResultStrikeoutTotal).Name("nonBIPResultStrikeoutTotal").Index(i++);
        Map(m => m.NonBipResultStrikeoutTotalPct).Name("nonBIPResultStrikeoutTotal%").Index(i++);
        Map(m => m.NonBipResultWalkTotal).Name("nonBIPResultWalkTotal").Index(i++);
        Map(m => m.NonBipResultWalkTotalPct).Name("nonBIPResultWalkTotal%").Index(i++);
        Map(m => m.NonBipResultBatterOutOfBoxTotal).Name("nonBIPResultBatterOutOfBoxTotal").Index(i++);
        // This is the last column, at index 392 when isBaseball is true and 314 when false. It
        // passes i without incrementing it, which gives the same index that i++ would. A mapping
        // appended after this line would receive the same index unless this call is changed to use
        // i++ as well.
        Map(m => m.NonBipResultBatterOutOfBoxTotalPct).Name("nonBIPResultBatterOutOfBoxTotal%").Index(i);
    }
}
