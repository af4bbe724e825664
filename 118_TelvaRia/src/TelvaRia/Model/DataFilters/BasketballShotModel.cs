/*
 * Immutable result holders for shot statistics: one groups per-game shot values into short, medium
 * and long distance buckets, one pairs a report id with possession counts, possession share and
 * adjusted field-goal percentage, and one groups per-game values by shot type. Each sets its
 * values once in the constructor, and every property is read-only.
 */
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Model.DataFilters
{
    public class ShotDistanceGameStats
    {
        public ShotDistanceGameStats(GameValueShotStat shortDistance, GameValueShotStat mediumDistance, GameValueShotStat longDistance)
        {
            ShortDistance = shortDistance;
            MediumDistance = mediumDistance;
            LongDistance = longDistance;
        }

        public GameValueShotStat ShortDistance { get; }
        public GameValueShotStat MediumDistance { get; }
        public GameValueShotStat LongDistance { get; }
    }
}

namespace TelvaRia.Model.DataFilters
{
    public class ShotStat
    {
        public ShotStat(PossessionReportId id, int possessions, double possessionPercentage, double adjustedFGPercentage)
        {
            Id = id;
            Possessions = possessions;
            PossessionPercentage = possessionPercentage;
            AdjustedFGPercentage = adjustedFGPercentage;
        }

        public PossessionReportId Id { get; }
        public int Possessions { get; }
        public double PossessionPercentage { get; }
        public double AdjustedFGPercentage { get; }

        /// <summary>
        /// Shared placeholder for a stat with no data: null id and zero possessions, with NaN
        /// rather than zero for the percentage so that a missing value is not read as a 0% shooting
        /// rate.
        /// </summary>
        public static ShotStat Empty { get; } = new ShotStat(null, 0, 0, double.NaN);
    }
}

namespace TelvaRia.Model.DataFilters
{
    public class ShotTypeGameStats
    {
        public ShotTypeGameStats(GameValueShotStat jumper, GameValueShotStat floater, GameValueShotStat dunk, GameValueShotStat layup, GameValueShotStat tip, GameValueShotStat hook)
        {
            Jumper = jumper;
            Floater = floater;
            Dunk = dunk;
            Layup = layup;
            Tip = tip;
            Hook = hook;
        }

        public GameValueShotStat Jumper { get; }

        public GameValueShotStat Floater { get; }

        public GameValueShotStat Dunk { get; }

        public GameValueShotStat Layup { get; }

        public GameValueShotStat Tip { get; }

        public GameValueShotStat Hook { get; }
    }
}
