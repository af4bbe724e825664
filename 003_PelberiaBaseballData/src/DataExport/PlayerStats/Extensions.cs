/*
 * Looks up stats by category and formats doubles as text. Each Get overload scans a sequence of
 * one stat class and returns the first entry whose Type or Result equals the requested value. The
 * two formatting helpers round half away from zero before formatting with a fixed number of
 * decimals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Data.Contracts.Export;

namespace Pelberia.Baseball.Data.DataExport.PlayerStats
{
    public static class Extensions
    {
        #region Column Extensions

        /// <summary>
        /// FirstOrDefault returns null when no entry matches, and only the first of any duplicates.
        /// A null sequence throws ArgumentNullException.
        /// </summary>
        internal static PitchTypeStat Get(this IEnumerable<PitchTypeStat> pitchTypeStats, ExportPitchType pitchType)
        {
            return pitchTypeStats.FirstOrDefault(p => p.Type == pitchType);
        }

        internal static PitchResultStat Get(this IEnumerable<PitchResultStat> pitchResultStats, ExportPitchResult pitchResult)
        {
            return pitchResultStats.FirstOrDefault(p => p.Result == pitchResult);
        }

        internal static BipTypeStat Get(this IEnumerable<BipTypeStat> bipTypeStats, ExportBipType bipType)
        {
            return bipTypeStats.FirstOrDefault(p => p.Type == bipType);
        }

        internal static BipResultStat Get(this IEnumerable<BipResultStat> bipResultStats, ExportBipResult bipResult)
        {
            return bipResultStats.FirstOrDefault(p => p.Result == bipResult);
        }

        internal static NonBipResultStat Get(this IEnumerable<NonBipResultStat> nonBipResultStats, ExportNonBipResult nonBipResult)
        {
            return nonBipResultStats.FirstOrDefault(p => p.Result == nonBipResult);
        }

        #endregion Column Extensions

        /// <summary>
        /// Rounds to a whole number away from zero, so 2.46 gives "2" and 2.5 gives "3". Output
        /// follows the current culture.
        /// </summary>
        internal static string AsStringF0(this double value)
        {
            return Math.Round(value, 0, MidpointRounding.AwayFromZero).ToString("F0");
        }

        /// <summary>
        /// Rounds to one decimal away from zero, so 0.25 gives "0.3" and -0.25 gives "-0.3". The
        /// decimal separator follows the current culture.
        /// </summary>
        internal static string AsStringF1(this double value)
        {
            return Math.Round(value, 1, MidpointRounding.AwayFromZero).ToString("F1");
        }
    }
}
