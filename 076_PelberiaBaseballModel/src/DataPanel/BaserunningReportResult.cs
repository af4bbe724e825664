/*
 * Holds one row of the baserunning report, keyed by a BaserunningReportRow: an AllPitches cell
 * plus 19 blocks of five counts, one block for overall, one for each count situation and one for
 * each ball-strike count. AllValues flattens the cells into one ordered sequence, the indexer
 * reads a single column, and ToString labels the row with the name of its row enum value.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral;

// ReSharper disable InconsistentNaming

namespace Pelberia.Baseball.Model.DataPanel
{
    /// <summary>
    /// A five-count block reused by every count situation. It enumerates SBAttempts, SB, CS,
    /// RunnerGoing and DefensiveIndifference in that fixed order. Both GetEnumerator methods are
    /// explicit, so enumeration goes through the interfaces, which foreach and LINQ still do.
    /// </summary>
    public class BaserunningReportCountClass : IEnumerable<DataReportValue>
    {
        IEnumerator IEnumerable.GetEnumerator()
        {
            return Values.GetEnumerator();
        }

        IEnumerator<DataReportValue> IEnumerable<DataReportValue>.GetEnumerator()
        {
            return Values.GetEnumerator();
        }

        /// <summary>
        /// The iterator runs again on each enumeration but hands back the same five getter-only
        /// instances, so a write made during one pass shows up in the next.
        /// </summary>
        private IEnumerable<DataReportValue> Values
        {
            get
            {
                yield return SBAttempts;
                yield return SB;
                yield return CS;
                yield return RunnerGoing;
                yield return DefensiveIndifference;
            }
        }

        public DataReportValue SBAttempts { get; } = new DataReportValue();

        public DataReportValue SB { get; } = new DataReportValue();

        public DataReportValue CS { get; } = new DataReportValue();

        public DataReportValue RunnerGoing { get; } = new DataReportValue();

        public DataReportValue DefensiveIndifference { get; } = new DataReportValue();
    }

    public sealed class BaserunningReportResult : DataPanelReportResult
    {
        public BaserunningReportResult(object pitchReportId)
            : base(pitchReportId)
        {
        }

        public BaserunningReportResult(BaserunningReportRow baserunningReportRow, object pitchReportId)
            : base(baserunningReportRow, pitchReportId)
        {
        }

        public DataReportValue AllPitches { get; } = new DataReportValue();

        /// <summary>
        /// Each block is created once per row and never replaced.
        /// </summary>
        public BaserunningReportCountClass Overall { get; } = new BaserunningReportCountClass();

        public BaserunningReportCountClass PitcherAheadInCount { get; } = new BaserunningReportCountClass();

        public BaserunningReportCountClass HitterAheadInCount { get; } = new BaserunningReportCountClass();

        public BaserunningReportCountClass HittersCount { get; } = new BaserunningReportCountClass();

        public BaserunningReportCountClass TwoStrikes { get; } = new BaserunningReportCountClass();

        public BaserunningReportCountClass TwoStrikesExcluding32 { get; } = new BaserunningReportCountClass();

        public BaserunningReportCountClass Even { get; } = new BaserunningReportCountClass();

        public BaserunningReportCountClass FirstPitch { get; } = new BaserunningReportCountClass();

        public BaserunningReportCountClass Count01 { get; } = new BaserunningReportCountClass();

        public BaserunningReportCountClass Count02 { get; } = new BaserunningReportCountClass();

        public BaserunningReportCountClass Count10 { get; } = new BaserunningReportCountClass();

        public BaserunningReportCountClass Count11 { get; } = new BaserunningReportCountClass();

        public BaserunningReportCountClass Count12 { get; } = new BaserunningReportCountClass();

        public BaserunningReportCountClass Count20 { get; } = new BaserunningReportCountClass();

        public BaserunningReportCountClass Count21 { get; } = new BaserunningReportCountClass();

        public BaserunningReportCountClass Count22 { get; } = new BaserunningReportCountClass();

        public BaserunningReportCountClass Count30 { get; } = new BaserunningReportCountClass();

        public BaserunningReportCountClass Count31 { get; } = new BaserunningReportCountClass();

        public BaserunningReportCountClass Count32 { get; } = new BaserunningReportCountClass();


        /// <summary>
        /// Single-column access goes through the GetByColumn extension, and the indexer has no
        /// setter.
        /// </summary>
        public DataReportValue this[BaserunningReportColumn column]
        {
            get
            {
                return this.GetByColumn(column);
            }
        }

        /// <summary>
        /// Yields 1 + 19 × 5 = 96 cells: AllPitches first, then each block's five counts, with the
        /// blocks in declaration order. A cell's position is 1 + 5 × block + slot; for example,
        /// Count01 is block 8 and CS is slot 2, so Count01's CS sits at 43.
        /// </summary>
        public IEnumerable<DataReportValue> AllValues
        {
            get
            {
                return new[] { AllPitches }
                    .Concat(Overall)
                    .Concat(PitcherAheadInCount)
                    .Concat(HitterAheadInCount)
                    .Concat(HittersCount)
                    .Concat(TwoStrikes)
                    .Concat(TwoStrikesExcluding32)
                    .Concat(Even)
                    .Concat(FirstPitch)
                    .Concat(Count01)
                    .Concat(Count02)
                    .Concat(Count10)
                    .Concat(Count11)
                    .Concat(Count12)
                    .Concat(Count20)
                    .Concat(Count21)
                    .Concat(Count22)
                    .Concat(Count30)
                    .Concat(Count31)
                    .Concat(Count32);
            }
        }

        /// <summary>
        /// Labels the row with its enum name, so a row whose BaserunningReportRow is StraightSteal
        /// prints "StraightSteal", and a row left at None prints an empty string.
        /// </summary>
        public override string ToString()
        {
            if (BaserunningReportRow != BaserunningReportRow.None)
            {
                return $"{BaserunningReportRow}";
            }

            return string.Empty;
        }
    }
}
