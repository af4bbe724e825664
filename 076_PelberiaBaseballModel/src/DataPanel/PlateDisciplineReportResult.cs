/*
 * Represents one row of the plate discipline report: nine pitch and swing-outcome values, keyed by
 * a report pitch type and optionally a ZoneAvg, plus an average pitch speed. ToString builds the
 * row label from the base class's result type, pitch type and zone selections.
 */
using System;
using System.Collections.Generic;
using Pelberia.Baseball.Model.DatePanel;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataPanel
{
    public sealed class PlateDisciplineReportResult : DataPanelReportResult
    {
        #region Properties

        public DataReportValue AllPitches { get; } = new DataReportValue();
        public DataReportValue Pitches { get; } = new DataReportValue();
        public DataReportValue NoSwing { get; } = new DataReportValue();
        public DataReportValue TakeBall { get; } = new DataReportValue();
        public DataReportValue TakeStrike { get; } = new DataReportValue();
        public DataReportValue Swing { get; } = new DataReportValue();
        public DataReportValue SwingMiss { get; } = new DataReportValue();
        public DataReportValue Foul { get; } = new DataReportValue();
        public DataReportValue BIP { get; } = new DataReportValue();

        #endregion Properties

        #region Constructors

        public PlateDisciplineReportResult(object pitchReportId) : base(pitchReportId) { }
        /// <summary>
        /// The key deepens from report id alone, to pitch type, to pitch type with zone; the base
        /// stores them.
        /// </summary>
        public PlateDisciplineReportResult(ReportPitchType pitchType, object pitchReportId) : base(pitchType, pitchReportId) { }
        public PlateDisciplineReportResult(ReportPitchType pitchType, ZoneAvg zoneAvg, object pitchReportId) : base(pitchType, zoneAvg, pitchReportId) { }

        #endregion Constructors

        #region Indexer

        public DataReportValue this[PlateDisciplineReportColumn column]
        {
            get { return this.GetByColumn(column); }
        }

        #endregion Indexer

        /// <summary>
        /// Yields the nine values in declaration order, AllPitches first; PitchTypeSpeedAvg is not
        /// included.
        /// </summary>
        public IEnumerable<DataReportValue> AllValues =>
            new[] { AllPitches }
                .Concat( new[] { Pitches })
                .Concat( new[] { NoSwing })
                .Concat( new[] { TakeBall })
                .Concat( new[] { TakeStrike })
                .Concat( new[] { Swing })
                .Concat( new[] { SwingMiss })
                .Concat( new[] { Foul })
                .Concat( new[] { BIP });

        /// <summary>
        /// A plain settable number kept apart from the DataReportValue columns.
        /// </summary>
        public double PitchTypeSpeedAvg { get; set; }

        public override string ToString()
        {
            // A row whose ReportPitchType is None gets an empty label, whatever its result type.
            if (ReportPitchType != ReportPitchType.None)
            {
                if (ResultType == PlayerPitchTypeReportResult.Player) return $"{ReportPitchType}";
                // For pitch-type rows, the label adds SelectedZone and then SelectedAvgSlgBabip as
                // far as they are set, joined by " # ".
                if (ResultType == PlayerPitchTypeReportResult.PlayerPitchType)
                {
                    if (SelectedZone == ZoneAvg.None && SelectedAvgSlgBabip == ZoneAvg.None) return $"{ReportPitchType}";
                    if (SelectedZone != ZoneAvg.None && SelectedAvgSlgBabip == ZoneAvg.None) return $"{ReportPitchType} # {SelectedZone}";
                    // A row with SelectedZone None but SelectedAvgSlgBabip set fails all three
                    // tests and falls through to the plain pitch type label below.
                    if (SelectedZone != ZoneAvg.None && SelectedAvgSlgBabip != ZoneAvg.None) return $"{ReportPitchType} # {SelectedZone} # {SelectedAvgSlgBabip}";
                }

                // Also covers any result type other than Player and PlayerPitchType.
                return $"{ReportPitchType}";
            }

            return String.Empty;
        }
    }
}
