/*
 * Holds one row of the pitch report: a single all-pitches value plus fourteen column groups, each
 * a PitchColumnsClass, for overall pitches, takes, swings, fouls, balls in play and each
 * batted-ball type. The constructors pass the row kind and its item (pitch delivery, mound
 * position, leg kick or arm release angle) with a report id to DataPanelReportResult, and ToString
 * reads them back to label the row. AllValues flattens every value into one sequence. The indexer
 * looks up one value by PitchReportColumn through GetByColumn.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataPanel
{
    public sealed class PitchReportResult : DataPanelReportResult
    {
        #region Properties

        /// <summary>
        /// Kept outside the column groups, so it comes first in AllValues, ahead of every group's
        /// values.
        /// </summary>
        public DataReportValue AllPitches { get; } = new DataReportValue();
        public PitchColumnsClass Overall { get; } = new PitchColumnsClass();
        public PitchColumnsClass TakeBall { get; } = new PitchColumnsClass();
        public PitchColumnsClass TakeStrike { get; } = new PitchColumnsClass();
        public PitchColumnsClass Swing { get; } = new PitchColumnsClass();
        public PitchColumnsClass SwingMiss { get; } = new PitchColumnsClass();
        public PitchColumnsClass Foul { get; } = new PitchColumnsClass();
        public PitchColumnsClass BIP { get; } = new PitchColumnsClass();
        public PitchColumnsClass GroundBall { get; } = new PitchColumnsClass();
        public PitchColumnsClass LineDrive { get; } = new PitchColumnsClass();
        public PitchColumnsClass FlyBall { get; } = new PitchColumnsClass();
        public PitchColumnsClass Flare { get; } = new PitchColumnsClass();
        public PitchColumnsClass PopUp { get; } = new PitchColumnsClass();
        public PitchColumnsClass Bunts { get; } = new PitchColumnsClass();
        public PitchColumnsClass Other { get; } = new PitchColumnsClass();

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Every constructor only forwards to the base. A PitchDeliveryRow argument picks the row
        /// kind, and the second category argument picks the item within that kind.
        /// </summary>
        public PitchReportResult(object pitchReportId) : base(pitchReportId) { }
        public PitchReportResult(PitchDeliveryRow pitchDeliveryReport, object pitchReportId) : base(pitchDeliveryReport, pitchReportId) { }
        public PitchReportResult(PitchDelivery pitchDelivery, object pitchReportId) : base(pitchDelivery, pitchReportId) { }
        public PitchReportResult(MoundPosition moundPosition, object pitchReportId) : base(moundPosition, pitchReportId) { }
        public PitchReportResult(PitcherLegKick slideStepOrLegKick, object pitchReportId) : base(slideStepOrLegKick, pitchReportId) { }
        public PitchReportResult(ArmReleaseAngle armReleaseAngle, object pitchReportId) : base(armReleaseAngle, pitchReportId) { }
        public PitchReportResult(PitchDeliveryRow pitchDeliveryReport, PitchDelivery pitchDelivery, object pitchReportId) : base(pitchDeliveryReport, pitchDelivery, pitchReportId) { }
        public PitchReportResult(PitchDeliveryRow pitchDeliveryReport, MoundPosition moundPosition, object pitchReportId) : base(pitchDeliveryReport, moundPosition, pitchReportId) { }
        public PitchReportResult(PitchDeliveryRow pitchDeliveryReport, PitcherLegKick slideStepOrLegKick, object pitchReportId) : base(pitchDeliveryReport, slideStepOrLegKick, pitchReportId) { }
        public PitchReportResult(PitchDeliveryRow pitchDeliveryReport, ArmReleaseAngle armReleaseAngle, object pitchReportId) : base(pitchDeliveryReport, armReleaseAngle, pitchReportId) { }

        #endregion Constructors

        #region Indexer

        /// <summary>
        /// Mapping the column to a property happens in GetByColumn, not here.
        /// </summary>
        public DataReportValue this[PitchReportColumn column] => this.GetByColumn(column);

        /// <summary>
        /// Concat over each PitchColumnsClass compiles because that type enumerates its own values.
        /// The order is AllPitches, then the groups from Overall to Other, each in its own internal
        /// order. The chain is rebuilt on every read of the property.
        /// </summary>
        public IEnumerable<DataReportValue> AllValues =>
            new[] { AllPitches }
            .Concat(Overall)
            .Concat(TakeBall)
            .Concat(TakeStrike)
            .Concat(Swing)
            .Concat(SwingMiss)
            .Concat(Foul)
            .Concat(BIP)
            .Concat(GroundBall)
            .Concat(LineDrive)
            .Concat(FlyBall)
            .Concat(Flare)
            .Concat(PopUp)
            .Concat(Bunts)
            .Concat(Other);

        #endregion Indexer

        /// <summary>
        /// Labels the row as "kind # item": for example, a MoundPosition row gives the row name, "
        /// # " and its MoundPosition value, while an OVERALL row shows only the row name.
        /// </summary>
        public override string ToString()
        {
            if (PitchDeliveryRow == PitchDeliveryRow.OVERALL) return $"{PitchDeliveryRow}";
            if (PitchDeliveryRow == PitchDeliveryRow.PitchDelivery) return $"{PitchDeliveryRow} # {PitchDelivery}";
            if (PitchDeliveryRow == PitchDeliveryRow.MoundPosition) return $"{PitchDeliveryRow} # {MoundPosition}";
            if (PitchDeliveryRow == PitchDeliveryRow.SlideStepOrLegKick) return $"{PitchDeliveryRow} # {SlideStepOrLegKick}";
            if (PitchDeliveryRow == PitchDeliveryRow.ArmReleaseAngle) return $"{PitchDeliveryRow} # {ArmReleaseAngle}";

            // Any PitchDeliveryRow value other than the five tested gives an empty label.
            return string.Empty;
        }
    }
}
