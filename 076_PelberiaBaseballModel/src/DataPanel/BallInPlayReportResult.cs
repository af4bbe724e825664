/*
 * Holds one row of the ball-in-play report: 25 DataReportValue cells created once per row, a
 * separate average speed, column access through the indexer and an ordered sequence through
 * AllValues. The constructors forward an id to the base result, optionally with a report pitch
 * type and a zone. ToString builds the row label from that pitch type plus the selected zone and
 * AVG/SLG/BABIP choice that the base exposes.
 */
using System.Collections.Generic;
using System.Collections;

namespace Pelberia.Baseball.Model.DataPanel
{

    using Pelberia.Baseball.Model.DatePanel;

    // ReSharper disable InconsistentNaming

    public sealed class BallInPlayReportResult : DataPanelReportResult
    {
        public BallInPlayReportResult(object pitchReportId)
            : base(pitchReportId)
        {
        }

        public BallInPlayReportResult(ReportPitchType pitchType, object pitchReportId) : base(pitchType, pitchReportId)
        {
        }

        public BallInPlayReportResult(ReportPitchType pitchType, ZoneAvg zoneAvg, object pitchReportId) : base(pitchType, zoneAvg, pitchReportId)
        {
        }

        public DataReportValue AllPitches { get; } = new DataReportValue();

        public DataReportValue Pitches { get; } = new DataReportValue();

        public DataReportValue BIP { get; } = new DataReportValue();

        public DataReportValue GroundBall { get; } = new DataReportValue();

        public DataReportValue LineDrive { get; } = new DataReportValue();

        public DataReportValue FlyBall { get; } = new DataReportValue();

        public DataReportValue Flare { get; } = new DataReportValue();

        public DataReportValue PopUp { get; } = new DataReportValue();

        public DataReportValue Bunt { get; } = new DataReportValue();

        public DataReportValue BIPSafe { get; } = new DataReportValue();

        public DataReportValue H { get; } = new DataReportValue();

        public DataReportValue FirstB { get; } = new DataReportValue();

        public DataReportValue SecondB { get; } = new DataReportValue();

        public DataReportValue ThirdB { get; } = new DataReportValue();

        public DataReportValue HR { get; } = new DataReportValue();

        public DataReportValue ROE { get; } = new DataReportValue();

        public DataReportValue FCSafe { get; } = new DataReportValue();

        public DataReportValue BipSafeOther { get; } = new DataReportValue();

        public DataReportValue BIPOut { get; } = new DataReportValue();

        public DataReportValue Out { get; } = new DataReportValue();

        public DataReportValue FCOut { get; } = new DataReportValue();

        public DataReportValue SAC { get; } = new DataReportValue();

        public DataReportValue SF { get; } = new DataReportValue();

        public DataReportValue DoublePlay { get; } = new DataReportValue();

        public DataReportValue BipOutOther { get; } = new DataReportValue();

        public DataReportValue this[BallInPlayReportColumn column]
        {
            get
            {
                return this.GetByColumn(column);
            }
        }

        /// <summary>
        /// Yields the 25 cells in declaration order except at the end, where BipOutOther comes
        /// before DoublePlay even though DoublePlay is declared first; any code that pairs this
        /// sequence with columns by position gets that order.
        /// </summary>
        public IEnumerable<DataReportValue> AllValues
        {
            get
            {
                return new[] { AllPitches }
                    .Concat(new[] { Pitches })
                    .Concat(new[] { BIP })
                    .Concat(new[] { GroundBall })
                    .Concat(new[] { LineDrive })
                    .Concat(new[] { FlyBall })
                    .Concat(new[] { Flare })
                    .Concat(new[] { PopUp })
                    .Concat(new[] { Bunt })
                    .Concat(new[] { BIPSafe })
                    .Concat(new[] { H })
                    .Concat(new[] { FirstB })
                    .Concat(new[] { SecondB })
                    .Concat(new[] { ThirdB })
                    .Concat(new[] { HR })
                    .Concat(new[] { ROE })
                    .Concat(new[] { FCSafe })
                    .Concat(new[] { BipSafeOther })
                    .Concat(new[] { BIPOut })
                    .Concat(new[] { Out })
                    .Concat(new[] { FCOut })
                    .Concat(new[] { SAC })
                    .Concat(new[] { SF })
                    .Concat(new[] { BipOutOther })
                    .Concat(new[] { DoublePlay });
            }
        }

        /// <summary>
        /// A plain settable number kept outside AllValues, so code that walks the cells never sees
        /// it.
        /// </summary>
        public double PitchTypeSpeedAvg { get; set; }

        /// <summary>
        /// The label is empty when there is no pitch type. With a pitch type, a Player row shows
        /// just the pitch type name, while a PlayerPitchType row appends the selected zone and then
        /// the AVG/SLG/BABIP choice, joined by " # ", as far as each one is set.
        /// </summary>
        public override string ToString()
        {
            if (ReportPitchType != ReportPitchType.None)
            {
                if (ResultType == PlayerPitchTypeReportResult.Player)
                {
                    return $"{ReportPitchType}";
                }

                if (ResultType == PlayerPitchTypeReportResult.PlayerPitchType)
                {
                    if (SelectedZone == ZoneAvg.None && SelectedAvgSlgBabip == ZoneAvg.None)
                    {
                        return $"{ReportPitchType}";
                    }

                    // A zone is chosen but no AVG/SLG/BABIP choice, so pitch type P and zone Z
                    // give "P # Z".
                    if (SelectedZone != ZoneAvg.None && SelectedAvgSlgBabip == ZoneAvg.None)
                    {
                        return $"{ReportPitchType} # {SelectedZone}";
                    }

                    // With both chosen the label is "P # Z # S". A stat choice with no zone
                    // matches none of these branches and falls through to the plain name below.
                    if (SelectedZone != ZoneAvg.None && SelectedAvgSlgBabip != ZoneAvg.None)
                    {
                        return $"{ReportPitchType} # {SelectedZone} # {SelectedAvgSlgBabip}";
                    }
                }

                // Other result types reach this line, as does the case with no zone but a stat
                // choice.
                return $"{ReportPitchType}";
            }

            // Without a pitch type the row has no label at all.
            return string.Empty;
        }
    }
}
