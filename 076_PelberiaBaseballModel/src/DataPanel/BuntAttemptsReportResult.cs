/*
 * Collects one row of the bunt attempts report. The row holds a single AllPitches value, one
 * overall group, four sacrifice groups and four hit groups, each built by its property
 * initializer. The row is named by a bunt attempts row selector and, optionally, an outs selector.
 * The constructors pass these selectors to the base class, and ToString turns the pair back into a
 * label.
 */
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Baseball.Model.DataPanel
{
    public sealed class BuntAttemptsReportResult : DataPanelReportResult
    {
        /// <summary>
        /// AllPitches, then Overall (4 values), four sacrifice groups (5 each) and four hit groups
        /// (5 each): 45 values in all.
        /// </summary>
        public IEnumerable<DataReportValue> AllValues => new[]
        {
            AllPitches
        }
                .Concat(Overall)
                .Concat(SacrificeBuntAttemptAll)
                .Concat(SacrificeBuntAttemptNormal)
                .Concat(SacrificeBuntAttemptSafety)
                .Concat(SacrificeBuntAttemptSuicide)
                .Concat(HitBuntAttemptAll)
                .Concat(HitBuntAttemptStandard)
                .Concat(HitBuntAttemptDrag)
                .Concat(HitBuntAttemptPush);

        public DataReportValue AllPitches { get; } = new();
        public BuntAttemptsReportOverallClass Overall { get; } = new();
        public BuntAttemptsReportSacrificeClass SacrificeBuntAttemptAll { get; } = new();
        public BuntAttemptsReportSacrificeClass SacrificeBuntAttemptNormal { get; } = new();
        public BuntAttemptsReportSacrificeClass SacrificeBuntAttemptSafety { get; } = new();
        public BuntAttemptsReportSacrificeClass SacrificeBuntAttemptSuicide { get; } = new();
        /// <summary>
        /// HitBuntAttemptAll is listed in AllValues before the other hit groups.
        /// </summary>
        public BuntAttemptsReportHitClass HitBuntAttemptAll { get; } = new();
        public BuntAttemptsReportHitClass HitBuntAttemptStandard { get; } = new();
        public BuntAttemptsReportHitClass HitBuntAttemptDrag { get; } = new();
        public BuntAttemptsReportHitClass HitBuntAttemptPush { get; } = new();

        /// <summary>
        /// Forwards the lookup to GetByColumn, which decides which of these values a column means.
        /// </summary>
        public DataReportValue this[BuntAttemptsReportColumn column] => this.GetByColumn(column);

        public BuntAttemptsReportResult(object pitchReportId) : base(pitchReportId)
        {
        }

        /// <summary>
        /// Passes only the row selector, so no outs selector is supplied.
        /// </summary>
        public BuntAttemptsReportResult(
            BuntAttemptsRowGeneral.BuntAttemptsRow buntAttemptsRow, object pitchReportId)
            : base(buntAttemptsRow,   pitchReportId)
        {
        }

        /// <summary>
        /// Passes both selectors to the base, so the row is split by outs as well.
        /// </summary>
        public BuntAttemptsReportResult(
            BuntAttemptsRowGeneral.BuntAttemptsRow buntAttemptsRow,
            BuntAttemptsRowGeneral.OutsRow outsRow,
            object pitchReportId)
            : base(
                  buntAttemptsRow,
                  outsRow, pitchReportId)
        {
        }

        /// <summary>
        /// The label depends on the row selector first. When the row selector is None, the result
        /// is empty even if an outs selector is set. Otherwise the outs part is added only when it
        /// is not None. For example, row RISP with outs Out1 prints "RISP # Out1", and RISP with no
        /// outs prints "RISP".
        /// </summary>
        public override string ToString()
        {
            if (BuntAttemptsRow != BuntAttemptsRowGeneral.BuntAttemptsRow.None)
            {
                if (OutsRow != BuntAttemptsRowGeneral.OutsRow.None)
                {
                    return $"{BuntAttemptsRow} # {OutsRow}";
                }
                else
                {
                    return $"{BuntAttemptsRow}";
                }
            }
            return string.Empty;
        }
    }
}
