/*
 * Extends the inherited count and percentage for one ExportPitchType with an average speed. It
 * also holds counts of balls, strikes, swings, misses and chases, each paired with its own
 * percentage. Nothing here fixes the base each percentage is taken from.
 */
using Pelberia.Baseball.Data.Contracts.Export;

namespace Pelberia.Baseball.Data.DataExport.PlayerStats
{
    public class PitchTypeStat : CountPctBase
    {
        public ExportPitchType Type { get; set; }
        public double SpeedAvg { get; set; }

        public int Ball { get; set; }
        public double BallPct { get; set; }

        public int Strike { get; set; }
        public double StrikePct { get; set; }

        public int Swing { get; set; }
        public double SwingPct { get; set; }

        public int Miss { get; set; }
        public double MissPct { get; set; }

        public int Chase { get; set; }
        public double ChasePct { get; set; }
    }
}
