/*
 * Defines the plate appearance report and its row type. PlateAppearanceReport ties a DataFilter to
 * the PlateAppearance report kind. Each PlateAppearanceReportResult row is keyed by a player, a
 * pitch type, both or neither, and carries 51 single values. These cover totals, balls in play and
 * not in play split into safe and out groups, counting stats, rate stats, and swing and contact
 * values. AllValues lists them in declaration order, the indexer looks one up by
 * PlateAppearanceReportColumn, and four nested enumerable classes group further values in fixed
 * orders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataPanel
{
    /// <summary>
    /// Only fixes the report kind; filtering and row building come from DataPanelReport.
    /// </summary>
    public sealed class PlateAppearanceReport : DataPanelReport<PlateAppearanceReportResult>
    {
        public PlateAppearanceReport(DataFilter filter) : base(filter) { }

        public override DataPanelReports ReportType => DataPanelReports.PlateAppearance;
    }

    public sealed class PlateAppearanceReportResult : DataPanelReportResult
    {
        #region Properties

        /// <summary>
        /// AllValues yields these properties in exactly the order they are declared here. A
        /// property added here appears in AllValues only if it is also added to the Concat chain at
        /// the matching place.
        /// </summary>
        public DataReportValue AllPlateAppearances { get; } = new DataReportValue();
        public DataReportValue TotalPitches { get; } = new DataReportValue();
        public DataReportValue PlateAppearance { get; } = new DataReportValue();
        public DataReportValue BattersFaced { get; } = new DataReportValue();
        public DataReportValue BIP { get; } = new DataReportValue();
        public DataReportValue NonBIP { get; } = new DataReportValue();
        /// <summary>
        /// The four groups BIPSafe, BIPOut, NonBIPSafe and NonBIPOut each start with their Total
        /// value, followed by their parts, and AllValues keeps that total-then-parts order.
        /// </summary>
        public DataReportValue BIPSafeTotal { get; } = new DataReportValue();
        public DataReportValue BIPSafeHits { get; } = new DataReportValue();
        public DataReportValue BIPSafeFirstB { get; } = new DataReportValue();
        public DataReportValue BIPSafeSecondB { get; } = new DataReportValue();
        public DataReportValue BIPSafeThirdB { get; } = new DataReportValue();
        public DataReportValue BIPSafeHR { get; } = new DataReportValue();
        public DataReportValue BIPSafeROE { get; } = new DataReportValue();
        public DataReportValue BIPSafeFCSafe { get; } = new DataReportValue();
        public DataReportValue BIPSafeOther { get; } = new DataReportValue();
        public DataReportValue BIPOutTotal { get; } = new DataReportValue();
        public DataReportValue BIPOutOut { get; } = new DataReportValue();
        public DataReportValue BIPOutFCout { get; } = new DataReportValue();
        public DataReportValue BIPOutSac { get; } = new DataReportValue();
        public DataReportValue BIPOutSF { get; } = new DataReportValue();
        public DataReportValue BIPOutOther { get; } = new DataReportValue();
        public DataReportValue NonBIPSafeTotal { get; } = new DataReportValue();
        public DataReportValue NonBIPSafeBB { get; } = new DataReportValue();
        public DataReportValue NonBIPSafeHBP { get; } = new DataReportValue();
        public DataReportValue NonBIPSafeOther { get; } = new DataReportValue();
        public DataReportValue NonBIPOutTotal { get; } = new DataReportValue();
        public DataReportValue NonBIPOutSO { get; } = new DataReportValue();
        public DataReportValue NonBIPOutOther { get; } = new DataReportValue();
        public DataReportValue AB { get; } = new DataReportValue();
        public DataReportValue G { get; } = new DataReportValue();
        public DataReportValue RBI { get; } = new DataReportValue();
        public DataReportValue R { get; } = new DataReportValue();
        public DataReportValue IBB { get; } = new DataReportValue();
        public DataReportValue K { get; } = new DataReportValue();
        public DataReportValue SH { get; } = new DataReportValue();
        /// <summary>
        /// Rate values share the DataReportValue type with the counts; nothing in this class
        /// computes them from the counts, so they are filled from outside like every other value.
        /// </summary>
        public DataReportValue AVG { get; } = new DataReportValue();
        public DataReportValue OBP { get; } = new DataReportValue();
        public DataReportValue SLG { get; } = new DataReportValue();
        public DataReportValue OPS { get; } = new DataReportValue();
        public DataReportValue Chase { get; } = new DataReportValue();
        public DataReportValue Contact { get; } = new DataReportValue();
        public DataReportValue Error { get; } = new DataReportValue();
        public DataReportValue FieldersChoice { get; } = new DataReportValue();
        public DataReportValue FlyOut { get; } = new DataReportValue();
        public DataReportValue Fouls { get; } = new DataReportValue();
        public DataReportValue GroundOut { get; } = new DataReportValue();
        public DataReportValue LineOut { get; } = new DataReportValue();
        public DataReportValue Miss { get; } = new DataReportValue();
        public DataReportValue PopOut { get; } = new DataReportValue();
        public DataReportValue Swing { get; } = new DataReportValue();
        public DataReportValue SwingAndMiss { get; } = new DataReportValue();

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Constructors only forward the key to the base. With no player and no pitch type, the row
        /// has only its report id.
        /// </summary>
        public PlateAppearanceReportResult(object pitchReportId) : base(pitchReportId) { }
        public PlateAppearanceReportResult(Player player, object pitchReportId) : base(player, pitchReportId) { }
        public PlateAppearanceReportResult(PitchType pitchType, object pitchReportId) : base(pitchType, pitchReportId) { }
        public PlateAppearanceReportResult(Player player, PitchType pitchType, object pitchReportId) : base(player, pitchType, pitchReportId) { }

        #endregion Constructors

        #region Indexer

        /// <summary>
        /// Mapping the column to a property happens in GetByColumn.
        /// </summary>
        public DataReportValue this[PlateAppearanceReportColumn column] => this.GetByColumn(column);

        #endregion Indexer

        /// <summary>
        /// Each single value is wrapped in a one-element array so it can join the Concat chain. The
        /// chain is rebuilt on every read and is 51 values long; the nested group classes below are
        /// not part of it.
        /// </summary>
        public IEnumerable<DataReportValue> AllValues =>
            new[] { AllPlateAppearances }
                .Concat(new[] { TotalPitches })
                .Concat(new[] { PlateAppearance })
                .Concat(new[] { BattersFaced })
                .Concat(new[] { BIP })
                .Concat(new[] { NonBIP })
                .Concat(new[] { BIPSafeTotal })
                .Concat(new[] { BIPSafeHits })
                .Concat(new[] { BIPSafeFirstB })
                .Concat(new[] { BIPSafeSecondB })
                .Concat(new[] { BIPSafeThirdB })
                .Concat(new[] { BIPSafeHR })
                .Concat(new[] { BIPSafeROE })
                .Concat(new[] { BIPSafeFCSafe })
                .Concat(new[] { BIPSafeOther })
                .Concat(new[] { BIPOutTotal })
                .Concat(new[] { BIPOutOut })
                .Concat(new[] { BIPOutFCout })
                .Concat(new[] { BIPOutSac })
                .Concat(new[] { BIPOutSF })
                .Concat(new[] { BIPOutOther })
                .Concat(new[] { NonBIPSafeTotal })
                .Concat(new[] { NonBIPSafeBB })
                .Concat(new[] { NonBIPSafeHBP })
                .Concat(new[] { NonBIPSafeOther })
                .Concat(new[] { NonBIPOutTotal })
                .Concat(new[] { NonBIPOutSO })
                .Concat(new[] { NonBIPOutOther })
                .Concat(new[] { AB })
                .Concat(new[] { G })
                .Concat(new[] { RBI })
                .Concat(new[] { R })
                .Concat(new[] { IBB })
                .Concat(new[] { K })
                .Concat(new[] { SH })
                .Concat(new[] { AVG })
                .Concat(new[] { OBP })
                .Concat(new[] { SLG })
                .Concat(new[] { OPS })
                .Concat(new[] { Chase })
                .Concat(new[] { Contact })
                .Concat(new[] { Error })
                .Concat(new[] { FieldersChoice })
                .Concat(new[] { FlyOut })
                .Concat(new[] { Fouls })
                .Concat(new[] { GroundOut })
                .Concat(new[] { LineOut })
                .Concat(new[] { Miss })
                .Concat(new[] { PopOut })
                .Concat(new[] { Swing })
                .Concat(new[] { SwingAndMiss });

        /// <summary>
        /// Labels the row by ResultType: the Total row reads "All players" and a Player row reads
        /// the player's full name.
        /// </summary>
        public override string ToString()
        {
            if (ResultType == PlayerPitchTypeReportResult.Total) return "All players";
            // The text comes from FullName's own ToString, so that format decides the label.
            if (ResultType == PlayerPitchTypeReportResult.Player) return Player.FullName.ToString();

            // Any other ResultType gets an empty label.
            return string.Empty;
        }

        /// <summary>
        /// Groups five hit values, enumerated as BaseHits, then Single, Double, Triple and HomeRun.
        /// </summary>
        public sealed class BatterRunTypeResult : IEnumerable<DataReportValue>
        {
            #region Properties

            public DataReportValue BaseHits { get; } = new DataReportValue();
            public DataReportValue Single { get; } = new DataReportValue();
            public DataReportValue Double { get; } = new DataReportValue();
            public DataReportValue Triple { get; } = new DataReportValue();
            public DataReportValue HomeRun { get; } = new DataReportValue();

            #endregion Properties

            public IEnumerator<DataReportValue> GetEnumerator() => Values.GetEnumerator();

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => Values.GetEnumerator();

            /// <summary>
            /// Builds a fresh iterator on each call that yields the properties in a fixed order.
            /// Both GetEnumerator methods use it, so generic and non-generic enumeration agree, and
            /// the classes below repeat the pattern.
            /// </summary>
            IEnumerable<DataReportValue> Values
            {
                get
                {
                    yield return BaseHits;
                    yield return Single;
                    yield return Double;
                    yield return Triple;
                    yield return HomeRun;
                }
            }
        }

        /// <summary>
        /// Groups five out values, enumerated as NonBIPOut and StrikeOut, then BIPOut0, then the
        /// two interference values.
        /// </summary>
        public sealed class BatterOutReasonResult : IEnumerable<DataReportValue>
        {
            #region Properties

            public DataReportValue NonBIPOut { get; } = new DataReportValue();
            public DataReportValue StrikeOut { get; } = new DataReportValue();
            public DataReportValue BIPOut0 { get; } = new DataReportValue();
            public DataReportValue BatterInterference { get; } = new DataReportValue();
            public DataReportValue RunnerInterference { get; } = new DataReportValue();

            #endregion Properties

            public IEnumerator<DataReportValue> GetEnumerator() => Values.GetEnumerator();

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => Values.GetEnumerator();

            IEnumerable<DataReportValue> Values
            {
                get
                {
                    yield return NonBIPOut;
                    yield return StrikeOut;
                    yield return BIPOut0;
                    yield return BatterInterference;
                    yield return RunnerInterference;
                }
            }
        }

        /// <summary>
        /// Groups five batted-ball out values, with BIPOut first and then the ground, fly, pop and
        /// line outs in that order.
        /// </summary>
        public sealed class HitTrajectoryResult : IEnumerable<DataReportValue>
        {
            #region Properties

            public DataReportValue BIPOut { get; } = new DataReportValue();
            public DataReportValue GroundOut { get; } = new DataReportValue();
            public DataReportValue FlyOut { get; } = new DataReportValue();
            public DataReportValue PopOut { get; } = new DataReportValue();
            public DataReportValue LineOut { get; } = new DataReportValue();

            #endregion Properties

            public IEnumerator<DataReportValue> GetEnumerator() => Values.GetEnumerator();

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => Values.GetEnumerator();

            IEnumerable<DataReportValue> Values
            {
                get
                {
                    yield return BIPOut;
                    yield return GroundOut;
                    yield return FlyOut;
                    yield return PopOut;
                    yield return LineOut;
                }
            }
        }

        /// <summary>
        /// Groups three contact values, enumerated as Contact, Foul, BallInPlay.
        /// </summary>
        public sealed class BatterContactResult : IEnumerable<DataReportValue>
        {
            #region Properties

            public DataReportValue Contact { get; } = new DataReportValue();
            public DataReportValue Foul { get; } = new DataReportValue();
            public DataReportValue BallInPlay { get; } = new DataReportValue();

            #endregion Properties

            public IEnumerator<DataReportValue> GetEnumerator() => Values.GetEnumerator();

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => Values.GetEnumerator();

            IEnumerable<DataReportValue> Values
            {
                get
                {
                    yield return Contact;
                    yield return Foul;
                    yield return BallInPlay;
                }
            }
        }
    }
}
