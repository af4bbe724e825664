/*
 * Holds one row of the averages report: a set of DataReportValue cells that the row creates once
 * and exposes read-only, reachable by column through the indexer or all together through
 * AllValues. The constructors only forward an id to the base result, optionally with a player, a
 * pitch type or both, and the base decides what the row stands for.
 */
using System.Collections.Generic;
using Pelberia.Baseball.Model.Games;

// ReSharper disable InconsistentNaming

namespace Pelberia.Baseball.Model.DataPanel
{
    public sealed class AveragesReportResult : DataPanelReportResult
    {
        public AveragesReportResult(object pitchReportId)
            : base(pitchReportId)
        {
        }

        public AveragesReportResult(Player player, object pitchReportId) : base(player, pitchReportId)
        {
        }

        public AveragesReportResult(PitchType pitchType, object pitchReportId) : base(pitchType, pitchReportId)
        {
        }

        public AveragesReportResult(Player player, PitchType pitchType, object pitchReportId) : base(player, pitchType, pitchReportId)
        {
        }

        /// <summary>
        /// Each cell is a getter-only auto-property, so it stays the same instance for the whole
        /// life of the row; callers fill it in place rather than replacing it.
        /// </summary>
        public DataReportValue AllPitches { get; } = new DataReportValue();

        public DataReportValue OnBasePercentage { get; } = new DataReportValue();

        public DataReportValue OPS { get; } = new DataReportValue();

        public DataReportValue Walks { get; } = new DataReportValue();

        public DataReportValue HBP { get; } = new DataReportValue();

        public DataReportValue Sacrifice { get; } = new DataReportValue();

        public DataReportValue AtBat { get; } = new DataReportValue();

        public DataReportValue BattingAverage { get; } = new DataReportValue();

        public DataReportValue StrikeOuts { get; } = new DataReportValue();

        public DataReportValue Hits { get; } = new DataReportValue();

        public DataReportValue FirstBase { get; } = new DataReportValue();

        public DataReportValue SecondBase { get; } = new DataReportValue();

        public DataReportValue ThirdBase { get; } = new DataReportValue();

        public DataReportValue HomeRun { get; } = new DataReportValue();

        public DataReportValue SluggingAverage { get; } = new DataReportValue();

        public DataReportValue RBI { get; } = new DataReportValue();

        public DataReportValue DoublePlay { get; } = new DataReportValue();

        /// <summary>
        /// Column lookup goes through the GetByColumn extension, and this indexer has no setter.
        /// </summary>
        public DataReportValue this[AveragesReportColumn column]
        {
            get
            {
                return this.GetByColumn(column);
            }
        }

        /// <summary>
        /// Yields all 17 cells in declaration order, from AllPitches to DoublePlay. The query is
        /// rebuilt on each get, but the cells never change, so every pass yields the same
        /// instances.
        /// </summary>
        internal IEnumerable<DataReportValue> AllValues
        {
            get
            {
                return new[] { AllPitches }
                    .Concat(new[] { OnBasePercentage })
                    .Concat(new[] { OPS })
                    .Concat(new[] { Walks })
                    .Concat(new[] { HBP })
                    .Concat(new[] { Sacrifice })
                    .Concat(new[] { AtBat })
                    .Concat(new[] { BattingAverage })
                    .Concat(new[] { StrikeOuts })
                    .Concat(new[] { Hits })
                    .Concat(new[] { FirstBase })
                    .Concat(new[] { SecondBase })
                    .Concat(new[] { ThirdBase })
                    .Concat(new[] { HomeRun })
                    .Concat(new[] { SluggingAverage })
                    .Concat(new[] { RBI })
                    .Concat(new[] { DoublePlay });
            }
        }
    }
}
