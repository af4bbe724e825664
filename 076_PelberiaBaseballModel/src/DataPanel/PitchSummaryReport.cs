/*
 * Defines the pitch summary report and its row type. PitchSummaryReport ties a DataFilter to the
 * PitchSummary report kind, with rows of type PitchSummaryReportResult. The base class keys each
 * row by up to three levels: a hand group, a pitch type and a pitch result, using the enums nested
 * in PitchSummaryReportRow. A row carries a total, count-lead values, two-strike values,
 * ball-strike count values and FPS, and AllValues lists them in that order.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataPanel
{
    /// <summary>
    /// Only fixes the report kind; filtering and row building come from DataPanelReport.
    /// </summary>
    public sealed class PitchSummaryReport : DataPanelReport<PitchSummaryReportResult>
    {
        public PitchSummaryReport(DataFilter filter) : base(filter) { }

        public override DataPanelReports ReportType => DataPanelReports.PitchSummary;
    }

    /// <summary>
    /// Serves as a holder for the enums that key summary rows; the class itself has no state.
    /// </summary>
    public class PitchSummaryReportRow
    {
        public enum OverallAndHandGroup
        {
            None = -1,
            Overall = 0,
            LHPRHP = 1,
            LHHRHH = 2
        }

        /// <summary>
        /// None is -1 while the named values step by 4 from 0 to 16. Code that stores or compares
        /// these numbers depends on the exact values, so change them only together with that code.
        /// </summary>
        public enum OverallAndHand
        {
            None = -1,
            Overall = 0,
            LHP = 4,
            RHP = 8,
            LHH = 12,
            RHH = 16
        }

        /// <summary>
        /// None is 0 here, unlike the -1 of the other two enums, so a default PitchResult reads as
        /// None.
        /// </summary>
        public enum PitchResult
        {
            None = 0,
            Ball = 1,
            Strike = 2,
            Swing = 3,
            Miss = 4,
            Chase = 5,
            BIP = 6
        }



        public PitchSummaryReportRow()
        {
        }
    }

    public sealed class PitchSummaryReportResult : DataPanelReportResult
    {
        #region Properties

        public DataReportValue Total { get; } = new DataReportValue();

        public LeadOptions Lead { get; } = new LeadOptions();
        public StrikesOptions Strikes { get; } = new StrikesOptions();
        public CountReportResult.CountsResult Counts { get; } = new CountReportResult.CountsResult();
        public DataReportValue FPS { get; } = new DataReportValue();

        /// <summary>
        /// Two settable flags with no logic in this class; nothing here reads or sets them.
        /// </summary>
        public bool IsExpanded { get; set; }
        public bool IsSubExpanded { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Each constructor adds one more key level: none, then hand group, then pitch type, then
        /// pitch result. The base class stores them.
        /// </summary>
        public PitchSummaryReportResult(object pitchReportId) : base(pitchReportId) { }

        public PitchSummaryReportResult(PitchSummaryReportRow.OverallAndHand overallAndHand, object pitchReportId) : base(overallAndHand, pitchReportId) { }

        public PitchSummaryReportResult(PitchSummaryReportRow.OverallAndHand overallAndHand, PitchType pitchType, object pitchReportId) : base(overallAndHand, pitchType, pitchReportId) { }

        public PitchSummaryReportResult(PitchSummaryReportRow.OverallAndHand overallAndHand, PitchType pitchType, PitchSummaryReportRow.PitchResult pitchResult, object pitchReportId) : base(overallAndHand, pitchType, pitchResult, pitchReportId) { }

        #endregion Constructors

        #region Indexer

        public DataReportValue this[PitchSummaryReportColumn column] => this.GetByColumn(column);

        #endregion Indexer

        /// <summary>
        /// Flattens everything into one sequence: Total, the four lead values, the two strike
        /// values, each value from Counts, then FPS.
        /// </summary>
        public IEnumerable<DataReportValue> AllValues =>
            new[] { Total }
                .Concat(Lead)
                .Concat(Strikes)
                .Concat(Counts)
                .Concat(new[] { FPS });

        /// <summary>
        /// The label grows with the depth of the row key, joined by " # ". For example, a row with
        /// a hand group, a pitch type and a pitch result other than None shows all three.
        /// </summary>
        public override string ToString()
        {

            if (OverallAndHand != null)
            {

                // A PitchType of 0 counts as unset, so the row shows the hand group alone even if
                // a pitch result is present.
                if (PitchType != 0)
                {
                    if (PitchResult != PitchSummaryReportRow.PitchResult.None)
                    {
                        return $"{OverallAndHand} # {PitchType} # {PitchResult}";
                    }
                    return $"{OverallAndHand} # {PitchType}";
                }

                return $"{OverallAndHand}";
            }


            // A row whose OverallAndHand is null gets an empty label, whatever else is set.
            return string.Empty;
        }

        /// <summary>
        /// Groups the four count-lead values so AllValues can concatenate them as a unit.
        /// </summary>
        public sealed class LeadOptions : IEnumerable<DataReportValue>
        {
            #region Properties

            public DataReportValue PitcherAhead { get; } = new DataReportValue();
            public DataReportValue HitterAhead { get; } = new DataReportValue();
            public DataReportValue HittersCount { get; } = new DataReportValue();
            public DataReportValue Even { get; } = new DataReportValue();

            #endregion Properties

            public IEnumerator<DataReportValue> GetEnumerator() => Values.GetEnumerator();

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => Values.GetEnumerator();

            /// <summary>
            /// Yields PitcherAhead, HitterAhead, HittersCount, Even in that fixed order and
            /// restarts on each enumeration. Both GetEnumerator methods share this iterator, so
            /// generic and non-generic enumeration agree.
            /// </summary>
            IEnumerable<DataReportValue> Values
            {
                get
                {
                    yield return PitcherAhead;
                    yield return HitterAhead;
                    yield return HittersCount;
                    yield return Even;
                }
            }
        }

        /// <summary>
        /// Same pattern as LeadOptions for the two-strike values, with Strikes2 before
        /// Strikes2Excluding32.
        /// </summary>
        public sealed class StrikesOptions : IEnumerable<DataReportValue>
        {
            #region Properties

            public DataReportValue Strikes2 { get; } = new DataReportValue();
            public DataReportValue Strikes2Excluding32 { get; } = new DataReportValue();

            #endregion Properties

            public IEnumerator<DataReportValue> GetEnumerator() => Values.GetEnumerator();

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => Values.GetEnumerator();

            IEnumerable<DataReportValue> Values
            {
                get
                {
                    yield return Strikes2;
                    yield return Strikes2Excluding32;
                }
            }
        }
    }




}
