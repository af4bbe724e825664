/*
 * Computes plate-appearance totals and batting rates for the events that pass the base filter.
 * UpdateState collects the final pitch of each at-bat with a known result into a reused buffer and
 * takes the counting stats from it. AB and H are then derived from totals already assigned. The
 * rate stats come from a second pitch sequence built with a different flag. Each rate property
 * names its formatted twin when set, because the formatted text is computed from it.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;
using Pelberia.Baseball.Model.DataPanel.BasicStats;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.UIModel;

// ReSharper disable once CheckNamespace
namespace Pelberia.Baseball.Core.UIModel
{
    public class PlateAppearanceStats : StatsBase
    {
        /// <summary>
        /// This buffer is reused across calls and cleared at the start of each UpdateState, so it
        /// holds only the latest update's at-bats.
        /// </summary>
        private readonly List<IMultiGameAtBatEvent> _tmpAtBats = new List<IMultiGameAtBatEvent>();

        [JsonConstructor]
        public PlateAppearanceStats() { }

        /// <summary>
        /// After any <paramref name="items"/> element has been modified, you can call this
        /// method to recalculate the state in this object.
        /// </summary>
        /// <param name="items">Elements to crawl for state</param>
        public override void UpdateState([NotNull] [ItemNotNull] IEnumerable<IAtBatEventEx> items)
        {
            base.UpdateState(items);

            _tmpAtBats.Clear();
            // Only the last pitch of each at-bat is kept, so each plate appearance counts once,
            // and at-bats with no result (None, Unknown) are dropped from every
            // count below.
            _tmpAtBats.AddRange(items.Where(v => Where(v) &&
                                                 v.AtBatEvent.IsLastPitchInAtBat &&
                                                 v.AtBatEvent.AtBat.Result != AtBatResult.None &&
                                                 v.AtBatEvent.AtBat.Result != AtBatResult.Unknown)
                                    .Select(p => p.AtBatEvent));

            // rawPitches is built with the flag true and feeds Count, TP and Games; the rates
            // below use a separate sequence built with false.
            var rawPitches = ToPitches(items, true).ToArray();

            // Unlike the per-pitch-type rows, this table sets no pitch type.
            Table = new BasicStatsTableAndRows
            {
                Table = BasicStatsReportRows.DistributionTable.Pitches
            };

            Count = Helpers.Count(rawPitches);
            // The at-bat count comes from the filtered last-pitch events in the buffer and is used
            // only to derive AB.
            var atBatsCount = PitchStats.AtBatsCount(this._tmpAtBats);
            Games = PitchStats.Games(rawPitches);
            // TP repeats Count.
            TP = Count;
            BB = Pelberia.Baseball.UIModel.PitchStats.PAStats.BB(_tmpAtBats);
            IBB = Pelberia.Baseball.UIModel.PitchStats.PAStats.IBB(_tmpAtBats);
            HBP = Pelberia.Baseball.UIModel.PitchStats.PAStats.HBP(_tmpAtBats);
            SAC = PitchStats.PAStats.SAC(_tmpAtBats);
            BF = PitchStats.BF(_tmpAtBats);
            BIP = Pelberia.Baseball.UIModel.PitchStats.PAStats.BIP(_tmpAtBats);
            R = Pelberia.Baseball.UIModel.PitchStats.PAStats.R(_tmpAtBats);
            Single = Pelberia.Baseball.UIModel.PitchStats.PAStats.Single(_tmpAtBats);
            Double = Pelberia.Baseball.UIModel.PitchStats.PAStats.Double(_tmpAtBats);
            Triple = Pelberia.Baseball.UIModel.PitchStats.PAStats.Triple(_tmpAtBats);
            HR = Pelberia.Baseball.UIModel.PitchStats.PAStats.HR(_tmpAtBats);
            RBI = PitchStats.PAStats.RBI(_tmpAtBats);
            ROE = PitchStats.PAStats.ROE(_tmpAtBats);
            K = PitchStats.PAStats.K(_tmpAtBats);
            SH = PitchStats.PAStats.SH(_tmpAtBats);
            SF = PitchStats.PAStats.SF(_tmpAtBats);
            // AB and H are derived from totals assigned above, so these two lines must stay after
            // BB, IBB, SAC, HBP and the four hit counts.
            AB = PitchStats.PAStats.AB(atBatsCount, BB, IBB, SAC, HBP);
            H = PitchStats.PAStats.H(Single, Double, Triple, HR);

            // The rates are computed from these pitches, not from the counting totals above, so a
            // change to a count leaves AVG, OBP, SLG and OPS untouched.
            var rbip = ToPitches(items, false).ToArray();
            AVG = PitchStats.PAStats.AVG(rbip);
            OBP = PitchStats.PAStats.OBP(rbip);
            SLG = PitchStats.PAStats.SLG(rbip);
            OPS = PitchStats.PAStats.OPS(rbip);
        }


        
        public int Games
        {
            get => Get<int>();
            set => Set(value);
        }
        public int BF
        {
            get => Get<int>();
            set => Set(value);
        }
        public int AB
        {
            get => Get<int>();
            set => Set(value);
        }
        public int BB
        {
            get => Get<int>();
            set => Set(value);
        }
        public int IBB
        {
            get => Get<int>();
            set => Set(value);
        }
        public int HBP
        {
            get => Get<int>();
            set => Set(value);
        }
        public int SAC
        {
            get => Get<int>();
            set => Set(value);
        }
        public int BIP
        {
            get => Get<int>();
            set => Set(value);
        }
        public int R
        {
            get => Get<int>();
            set => Set(value);
        }
        public int H
        {
            get => Get<int>();
            set => Set(value);
        }
        public int Single
        {
            get => Get<int>();
            set => Set(value);
        }
        public int Double
        {
            get => Get<int>();
            set => Set(value);
        }
        public int Triple
        {
            get => Get<int>();
            set => Set(value);
        }
        public int HR
        {
            get => Get<int>();
            set => Set(value);
        }
        public int RBI
        {
            get => Get<int>();
            set => Set(value);
        }
        public int ROE
        {
            get => Get<int>();
            set => Set(value);
        }
        public int K
        {
            get => Get<int>();
            set => Set(value);
        }
        public int SH
        {
            get => Get<int>();
            set => Set(value);
        }
        public int SF
        {
            get => Get<int>();
            set => Set(value);
        }

        public double AVG
        {
            get => Get<double>();
            // AVGFmt is formatted from AVG with FractionFmt and has no stored value, so its name
            // is passed when AVG is set; OBP, SLG and OPS follow the same pattern.
            set => Set(value, nameof(AVG), new[] { nameof(AVGFmt) });
        }

        
        public string AVGFmt => FractionFmt(AVG);

        public double OBP
        {
            get => Get<double>();
            set => Set(value, nameof(OBP), new[] { nameof(OBPFmt) });
        }

        
        public string OBPFmt => FractionFmt(OBP);

        public double SLG
        {
            get => Get<double>();
            set => Set(value, nameof(SLG), new[] { nameof(SLGFmt) });
        }

        
        public string SLGFmt => FractionFmt(SLG);

        public double OPS
        {
            get => Get<double>();
            set => Set(value, nameof(OPS), new[] { nameof(OPSFmt) });
        }

        
        public string OPSFmt => FractionFmt(OPS);


        /// <summary>
        /// Total pitches, set equal to Count in UpdateState.
        /// </summary>
        public int TP
        {
            get => Get<int>();
            set => Set(value);
        }
    }
}
