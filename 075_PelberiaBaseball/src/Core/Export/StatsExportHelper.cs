/*
 * Extension methods that map report-side UIModel stat records onto export contract types, one
 * field at a time. Counts, percentages and rates are copied as they are and never recomputed from
 * one another. Enum-valued fields go through ByName, so the two enum families only need matching
 * member names, not matching numeric values.
 */
using Pelberia.Baseball.Data.Contracts.Export;
using Pelberia.Baseball.Data.DataExport.PlayerStats;

namespace Pelberia.Baseball.Core.Export;
public static class StatsExportHelper {
   /// <summary>
   /// AVG, OBP, SLG and OPS are copied verbatim rather than derived from the copied counts.
   /// </summary>
   public static BasicPlayerStats Convert(this UIModel.PlateAppearanceStats basicStats) {
      return new BasicPlayerStats() {
         Count = basicStats.Count,
         Games = basicStats.Games,
         BF = basicStats.BF,
         AB = basicStats.AB,
         BIP = basicStats.BIP,
         H = basicStats.H,
         Single = basicStats.Single,
         Double = basicStats.Double,
         Triple = basicStats.Triple,
         HR = basicStats.HR,
         RBI = basicStats.RBI,
         ROE = basicStats.ROE,
         BB = basicStats.BB,
         IBB = basicStats.IBB,
         K = basicStats.K,
         HBP = basicStats.HBP,
         SH = basicStats.SH,
         SF = basicStats.SF,
         AVG = basicStats.AVG,
         OBP = basicStats.OBP,
         SLG = basicStats.SLG,
         OPS = basicStats.OPS
      };
   }

   /// <summary>
   /// The PCT-suffixed source fields map onto Pct-suffixed targets. The pitch type resolves by
   /// name, so a value whose name differs only in letter case still matches.
   /// </summary>
   public static PitchTypeStat Convert(this UIModel.PitchTypeStat stat) {
      return new PitchTypeStat {
         Type = ByName<ExportPitchType>(stat.PitchType),
         Count = stat.Count,
         Pct = stat.PCT,
         SpeedAvg = stat.SpeedAvg,
         Ball = stat.Ball,
         BallPct = stat.BallPCT,
         Strike = stat.Strike,
         StrikePct = stat.StrikePCT,
         Swing = stat.Swing,
         SwingPct = stat.SwingPCT,
         Miss = stat.Miss,
         MissPct = stat.MissPCT,
         Chase = stat.Chase,
         ChasePct = stat.ChasePCT
      };
   }

   /// <summary>
   /// The pitch result maps by name; an unmatched name yields the export enum's zero value.
   /// </summary>
   public static PitchResultStat Convert(this UIModel.PitchResultStat stat) {
      return new PitchResultStat {
         Result = ByName<ExportPitchResult>(stat.PitchResult),
         Count = stat.Count,
         Pct = stat.PCT
      };
   }

   /// <summary>
   /// The BIP type maps by name; counts and percentage are copied unchanged.
   /// </summary>
   public static BipTypeStat Convert(this UIModel.BipTypeStat stat) {
      return new BipTypeStat {
         Type = ByName<ExportBipType>(stat.BipType),
         Count = stat.Count,
         Pct = stat.PCT
      };
   }

   /// <summary>
   /// The BIP result maps by name through the same case-insensitive lookup.
   /// </summary>
   public static BipResultStat Convert(this UIModel.BipResultStat stat) {
      return new BipResultStat {
         Result = ByName<ExportBipResult>(stat.BipResult),
         Count = stat.Count,
         Pct = stat.PCT
      };
   }

   /// <summary>
   /// The non-BIP result maps by name; Count and Pct are copied unchanged.
   /// </summary>
   public static NonBipResultStat Convert(this UIModel.NonBipResultStat stat) {
      return new NonBipResultStat {
         Result = ByName<ExportNonBipResult>(stat.NonBipResult),
         Count = stat.Count,
         Pct = stat.PCT
      };
   }

   /// <summary>
   /// The export enums repeat the report's names (up to case); a report value the export has no name for
   /// becomes None.
   /// </summary>
   private static T ByName<T>(Enum value) where T : struct, Enum
      => Enum.TryParse<T>(value.ToString(), ignoreCase: true, out var result) ? result : default;
}
