/*
 * Builds one statistics row for each grouped pitch type, plus a leading row that covers every
 * pitch. CreateOrUpdate rebuilds the reactive list of rows from the pitch types found in the
 * events and reuses rows that already exist. Each row filters events through Where, and
 * UpdateState recomputes its counts and rates from the filtered pitches. FromPitchType and
 * MatchPitchType must fold raw pitch types into the same buckets, so they have to change together.
 */
using JetBrains.Annotations;
using System;

using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.UIModel.UIModel;
using static Pelberia.Baseball.UIModel.PitchStats;

using BasicStatsReportRows = Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows;

// ReSharper disable once CheckNamespace
namespace Pelberia.Baseball.Core.UIModel
{
    public class PitchTypeStat : StatsBase
    {
        /// <summary>
        /// Averages only positive speeds, so pitches with no recorded speed don't pull the mean
        /// down; with speeds 0, 90 and 94 the result is 92.
        /// </summary>
        private static double CalcSpeedAvg(IEnumerable<IMultiGameAtBatEvent> items)
        {
            if (!items.Any())
            {
                return 0;
            }


            // If every speed was filtered out, DefaultIfEmpty supplies one default value, so
            // Average returns 0 instead of throwing.
            var ave = items
                .Select(a => a.Speed)
                .Where(w => w > 0)
                .DefaultIfEmpty()
                .Average();

            return ave;
        }

        /// <summary>
        /// Leaves stats holding one row per grouped pitch type in first-seen order, after a leading
        /// all-types row. Rows whose type no longer appears are dropped. Rows that remain keep
        /// their instance and their old Order and Order2, so isBaseball affects only new rows. A
        /// null items is treated as empty.
        /// </summary>
        public static void CreateOrUpdate([NotNull] IReactiveList<PitchTypeStat> stats,
            [NotNull] IEnumerable<IAtBatEventEx> items,
            bool isBaseball)
        {
            items = items ?? new IAtBatEventEx[] { };
            var pitchTypes = items
                .Select(p => FromPitchType(p.AtBatEvent.PitchType))
                .Distinct()
                .ToList();

            // -1 is the all-types sentinel: MatchPitchType accepts any pitch for it, and inserting
            // it at index 0 makes it the first row.
            pitchTypes.Insert(0, (BasicStatsReportRows.PitchTypeBS)(-1));

            // The rows are copied out before Clear so they can still be found and reused below.
            var ss = stats.ToArray();
            stats.Clear();
            foreach (var pitchType in pitchTypes)
            {
                // Order is 1 only for the all-types row. Order2 negates the sort index of the raw
                // pitch type that shares the bucket's number.
                var currentStat = ss.FirstOrDefault(v => v.PitchType == pitchType) ?? new PitchTypeStat
                {
                    PitchType = pitchType,
                    Order = pitchType == (BasicStatsReportRows.PitchTypeBS)(-1) ? 1 : 0,
                    Order2 = ((PitchType)pitchType).GetTypeSortIndex(isBaseball) * -1
                };

                stats.Add(currentStat);
            }
        }

        [JsonConstructor]
        public PitchTypeStat() { }

        #region mapping stuff

        /// <summary>
        /// Knuckleball, Palmball and Eephus fold into Knuckleball, and Shoot and Slider fold into
        /// Slider. Any other type is cast by its number, which relies on both enums sharing those
        /// values.
        /// </summary>
        private static BasicStatsReportRows.PitchTypeBS FromPitchType(PitchType pitchType)
        {
            switch (pitchType)
            {
                case global::Pelberia.Baseball.Model.Games.PitchType.Knuckleball:
                case global::Pelberia.Baseball.Model.Games.PitchType.Palmball:
                case global::Pelberia.Baseball.Model.Games.PitchType.Eephus:
                    return BasicStatsReportRows.PitchTypeBS.Knuckleball;
                case global::Pelberia.Baseball.Model.Games.PitchType.Shoot:
                case global::Pelberia.Baseball.Model.Games.PitchType.Slider:
                    return BasicStatsReportRows.PitchTypeBS.Slider;
            }

            return (BasicStatsReportRows.PitchTypeBS)pitchType;
        }
        /// <summary>
        /// Returns true when pitchType falls into bucket bst. A grouping added here but not in
        /// FromPitchType would create rows that match the wrong pitches.
        /// </summary>
        private static bool MatchPitchType(PitchType pitchType, BasicStatsReportRows.PitchTypeBS bst)
        {
            switch (bst)
            {
                case (BasicStatsReportRows.PitchTypeBS)(-1):
                    return true; // ignored, i.e. include
                case BasicStatsReportRows.PitchTypeBS.Slider:
                    return pitchType == global::Pelberia.Baseball.Model.Games.PitchType.Shoot ||
                           pitchType == global::Pelberia.Baseball.Model.Games.PitchType.Slider;
                case BasicStatsReportRows.PitchTypeBS.Knuckleball:
                    return pitchType == global::Pelberia.Baseball.Model.Games.PitchType.Knuckleball ||
                           pitchType == global::Pelberia.Baseball.Model.Games.PitchType.Palmball ||
                           pitchType == global::Pelberia.Baseball.Model.Games.PitchType.Eephus;
                default:
                    return (int)pitchType == (int)bst;
            }
        }
        #endregion

        /// <summary>
        /// The base filter runs first and short-circuits, and only pitches in this row's bucket
        /// pass after it.
        /// </summary>
        public override bool Where(IAtBatEventEx atBatEvent)
        {
            if (!base.Where(atBatEvent))
            {
                return false;
            }

            return atBatEvent.IsPitchPitch() &&
                   MatchPitchType(atBatEvent.AtBatEvent.PitchType, PitchType);
        }

        /// <summary>
        /// Counts are assigned before rates because each rate reads a count property set just
        /// above, for example BallPCT reads Ball.
        /// </summary>
        public override void UpdateState(IEnumerable<IAtBatEventEx> items)
        {
            base.UpdateState(items);
            Table = new BasicStatsTableAndRows()
            {
                Table = BasicStatsReportRows.DistributionTable.PitchType,
                PitchTypeBS = PitchType
            };

            var rawPitches = ToPitches(items, false).ToArray();

            var count = Helpers.Count(rawPitches);
            Count = count;
            Ball = BoxScore.Ball(rawPitches);
            Strike = BoxScore.Strike(rawPitches);
            Swing = BoxScore.Swing(rawPitches);
            Miss = BoxScore.Miss(rawPitches);
            Chase = BoxScore.Chase(rawPitches);
            
            // countAll spans every pitch type, so PCT is this type's share: with 20 such pitches
            // out of 100, PCT comes from 20 and 100.
            var countAll = Helpers.Count(items.PitchesOnly());
            var notInZone = rawPitches.Count(BoxScore.NotInZone);

            PCT = BoxScore.PCT(count, countAll);
            BallPCT = BoxScore.PCT(Ball, count);
            StrikePCT = BoxScore.PCT(Strike, count);
            SwingPCT = BoxScore.PCT(Swing, count);
            // MissPCT is taken over swings and ChasePCT over pitches outside the zone, not over
            // all pitches of the type.
            MissPCT = BoxScore.PCT(Miss, Swing);
            ChasePCT = BoxScore.PCT(Chase, notInZone);

            SpeedAvg = CalcSpeedAvg(rawPitches);
        }

        public BasicStatsReportRows.PitchTypeBS PitchType { get; set; }

         public double PCT
        {
            get => Get<double>();
            // PCTFmt is computed from PCT and has no stored value, so its name is passed whenever
            // PCT is set.
            set => Set(value, nameof(PCT), new[] { nameof(PCTFmt) });
        }

        
        public string PCTFmt => PercentageFmt(PCT);

        public int Ball
        {
            get => Get<int>();
            set => Set(value);
        }

         public double BallPCT
        {
            get => Get<double>();
            set => Set(value, nameof(BallPCT), new[] { nameof(BallPCTFmt) });
        }

        
        public string BallPCTFmt => PercentageFmt(BallPCT);

        public int Strike
        {
            get => Get<int>();
            set => Set(value);
        }

         public double StrikePCT
        {
            get => Get<double>();
            set => Set(value, nameof(StrikePCT), new[] { nameof(StrikePCTFmt) });
        }

        
        public string StrikePCTFmt => PercentageFmt(StrikePCT);

        public int Swing
        {
            get => Get<int>();
            set => Set(value);
        }

         public double SwingPCT
        {
            get => Get<double>();
            set => Set(value, nameof(SwingPCT), new[] { nameof(SwingPCTFmt) });
        }

        
        public string SwingPCTFmt => PercentageFmt(SwingPCT);

        public int Miss
        {
            get => Get<int>();
            set => Set(value);
        }

         public double MissPCT
        {
            get => Get<double>();
            set => Set(value, nameof(MissPCT), new[] { nameof(MissPCTFmt) });
        }

        
        public string MissPCTFmt => PercentageFmt(MissPCT);

        public int Chase
        {
            get => Get<int>();
            set => Set(value);
        }

         public double ChasePCT
        {
            get => Get<double>();
            set => Set(value, nameof(ChasePCT), new[] { nameof(ChasePCTFmt) });
        }
        
        public double SpeedAvg
        {
            get => Get<double>();
            set => Set(value);
        }

        
        public string ChasePCTFmt => PercentageFmt(ChasePCT);

        /// <summary>
        /// For string logging
        /// </summary>
        /// <returns></returns>
        public override Tuple<string, string> ToLoggingString()
        {
            return new Tuple<string, string>("Pitch Type Table", PitchType.ToString());
        }
    }
}
