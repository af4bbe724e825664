/*
 * Sorts DataSourceType values into groups: annotation-capable sources, pitch-chart sources and
 * team sources. It also names a default source and a ranked list of pitch-chart sources.
 * IsPitchChartSource and GetPitchChartSourcesByPriority cover the same six values, so a new
 * pitch-chart source belongs in both to keep the test and the ranking in step.
 */
using System.Collections.Generic;

namespace Pelberia.Baseball.Model {
    public static class DataSourceTypeExtensions {
        public const DataSourceType Default = DataSourceType.Pelberia;

        [System.Obsolete]
        public static bool SupportsAnnotations( this DataSourceType value ) {
            return value == DataSourceType.Pelberia ||
                   value == DataSourceType.PelberiaCopied;
        }

        /// <summary>
        /// True for exactly the six values that GetPitchChartSourcesByPriority yields, in any
        /// order.
        /// </summary>
        public static bool IsPitchChartSource( this DataSourceType value ) {
            return value == DataSourceType.HawkEye ||
                   value == DataSourceType.TrackMan ||
                   value == DataSourceType.Chart643 ||
                   value == DataSourceType.PelberiaPitchCharts ||
                   value == DataSourceType.PelberiaPitchChartsAway ||
                   value == DataSourceType.PelberiaPitchChartsHome;
        }

        /// <summary>
        /// Returns data sources that contain pitch charts, in order of preference
        /// </summary>
        public static IEnumerable<DataSourceType> GetPitchChartSourcesByPriority() {
            // The home and away Pelberia charts rank above the combined Pelberia charts, and all
            // three rank above Chart643, TrackMan and HawkEye.
            yield return DataSourceType.PelberiaPitchChartsHome;
            yield return DataSourceType.PelberiaPitchChartsAway;
            yield return DataSourceType.PelberiaPitchCharts;
            yield return DataSourceType.Chart643;
            yield return DataSourceType.TrackMan;
            yield return DataSourceType.HawkEye;
        }

        public static bool IsTeamDataSource( this DataSourceType value ) {
            return value == DataSourceType.Team ||
                   value == DataSourceType.TeamWithCopied;
        }
    }
}
