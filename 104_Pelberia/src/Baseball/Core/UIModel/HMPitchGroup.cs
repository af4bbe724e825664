/*
 * Extends a pitch group with the figures one heat-map cell shows: zone lookups by group name, a
 * marker position, size and type indices, batting average and slash-line strings, a count, a share
 * of all pitches, and the cell's display text. StateChanged recomputes hits, distinct at-bats and
 * BA after the base refresh. The other figures are refreshed only by explicit calls.
 * UpdateDisplayText reads Count, Percentage and the slash-line strings, so
 * UpdateCountAndPercentage and UpdateZoneStats must run before it or the text is stale. Each
 * settable figure raises a ReactiveUI change notification.
 */
using System.Collections.Generic;
using System;
using ReactiveUI;
using System.Linq;
using System.Reactive;

using Pelberia.Common;
using Pelberia.Core.HeatMap;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.UIModel;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.UIModel.HeatMap;
using Avalonia;
using static Pelberia.Baseball.UIModel.HeatMap.IZoneDefinition;
using static Pelberia.Baseball.UIModel.PitchStats.BoxScore;
using PitchStats = Pelberia.Baseball.UIModel.PitchStats.PAStats;

namespace Pelberia.Baseball.Core.UIModel
{
    public class HMPitchGroup : PitchGroup
    {
        /// <summary>
        /// Holds one zone per zones-group name. AddZone replaces an existing entry, and GetZoneFor
        /// throws KeyNotFoundException for a name that was never added.
        /// </summary>
        private Dictionary<string, IZoneDefinition> Zones { get; } = new Dictionary<string, IZoneDefinition>();
        
        private int _sizeIndex = 0, _typeIndex = 0;
        private int _count;
        private RelativePoint _visualPosition;
        private double _ba = 0;
        private string _percentage;
        private int _hitsCount = 0, _atBatsCount = 0;
        
        private string _pitchesAVG;
        
        private string _pitchesOBP;
        
        private string _pitchesSLG;

        private string _pitchesOPS;

        public HMPitchGroup(HMCell cell) : base()
        {
            Cell = cell;
        }
        
        /// <summary>
        /// Assigned only in the constructor, because the setter is private.
        /// </summary>
        public HMCell Cell { get; private set; }

        public IZoneDefinition GetZoneFor(string zonesGroup) { return Zones[zonesGroup]; }

        public void AddZone(string zonesGroup, IZoneDefinition zone)
        {
            Zones[zonesGroup] = zone;
        }

        public RelativePoint VisualPosition
        {
            get => _visualPosition;
            set => this.RaiseAndSetIfChanged(ref _visualPosition, value);
        }

        public HMPitchUISettings UISettings { get; set; }

        public int SizeIndex
        {
            get => _sizeIndex;
            set => this.RaiseAndSetIfChanged(ref _sizeIndex, value);
        }

        public int TypeIndex
        {
            get => _typeIndex;
            set => this.RaiseAndSetIfChanged(ref _typeIndex, value);
        }
        
        public override void StateChanged()
        {
            // Base state is updated before the hit and at-bat figures are derived from
            // VisiblePitches.
            base.StateChanged();
            
            // Подсчет хитов
            HitsCount = VisiblePitches.Count(p => PitchResultMapper.IsHit(p.AtBatEvent.Result));
            
            // Подсчет уникальных atBat - считаем их через distinct по ссылке на atBat
            AtBatsCount = VisiblePitches.Select(p => p.AtBatEvent.AtBat).Distinct().Count();
            
            // BA is hits per distinct at-bat, scaled by 100 and rounded to two places; for
            // example, 3 hits over 8 at-bats gives 37.5. With no at-bats it is 0 instead of a
            // division by zero. HitsCount counts visible pitches whose at-bat event result is a
            // hit.
            BA = RoundStat(AtBatsCount != 0 
                ? 100.0 * HitsCount / AtBatsCount 
                : 0);
        }

        private static double RoundStat(double value)
        {
            return Math.Round(value, 2);
        }

        public double BA
        {
            get => _ba;
            set => this.RaiseAndSetIfChanged(ref _ba, value);
        }

        public int HitsCount
        {
            get => _hitsCount;
            set => this.RaiseAndSetIfChanged(ref _hitsCount, value);
        }

        public int AtBatsCount
        {
            get => _atBatsCount;
            set => this.RaiseAndSetIfChanged(ref _atBatsCount, value);
        }
        
        public int Count 
        { 
            get => _count;
            private set => this.RaiseAndSetIfChanged(ref _count, value);
        }

        public string Percentage { get => _percentage; set => this.RaiseAndSetIfChanged(ref _percentage, value);}
        
        public string PitchesAVG {get => _pitchesAVG; set => this.RaiseAndSetIfChanged(ref _pitchesAVG, value);}
        
        public string PitchesOBP {get => _pitchesOBP; set => this.RaiseAndSetIfChanged(ref _pitchesOBP, value);}
        
        public string PitchesSLG {get => _pitchesSLG; set => this.RaiseAndSetIfChanged(ref _pitchesSLG, value);}
        
        public string PitchesOPS {get => _pitchesOPS; set => this.RaiseAndSetIfChanged(ref _pitchesOPS, value);}

        public void UpdateCountAndPercentage()
        {
            Count = VisiblePitchesCount - DisabledPitchesCount;
            // A zero count or a zero non-disabled total goes straight to 0%, so the division below
            // never sees a zero denominator.
            if (Count == 0 || TotalPitchesCount - TotalDisabledPitchesCount == 0)
            {
                Percentage = "0%";
            }
            else
            {
                int pct = 0;
                if (VisiblePitchesCount > 0)
                {
                    // The share is rounded to a whole percent; for example, 37 of 120 gives 30.83
                    // and is shown as 31%.
                    pct = (int)Math.Round((VisiblePitchesCount - DisabledPitchesCount) * 100.0 / (TotalPitchesCount - TotalDisabledPitchesCount));
                    // A group with pitches never shows 0%: 2 of 500 rounds to 0 and is raised to
                    // 1%.
                    if (pct == 0) pct = 1;
                }
                Percentage = $"{pct}%";
            }
        }
        
        /// <summary>
        /// Обновление отображаемых статистик (AVG OBP SLG OPS)
        /// </summary>
        public void UpdateZoneStats()
        {
            // The test uses VisiblePitchesCount, so a group whose visible pitches are all disabled
            // still reaches the calculation, with an empty sequence of at-bat events.
            if (VisiblePitchesCount > 0)
            {
                // Only visible, non-disabled pitches contribute, and each one passes its at-bat
                // event to the PAStats helpers, aliased here as PitchStats.
                var atBatEvents = VisiblePitches
                    .Where(w => w.IsVisible && !w.IsDisabled)
                    .Select(s => s.AtBatEvent);
                
                PitchesAVG = StatsBase.FractionFmt(PitchStats.AVG(atBatEvents));
                PitchesOBP = StatsBase.FractionFmt(PitchStats.OBP(atBatEvents));
                PitchesSLG = StatsBase.FractionFmt(PitchStats.SLG(atBatEvents));
                PitchesOPS = StatsBase.FractionFmt(PitchStats.OPS(atBatEvents));
            }
            else
            {
                PitchesAVG = "0.000";
                PitchesOBP = "0.000";
                PitchesSLG = "0.000";
                PitchesOPS = "0.000";
            }
        }
        
        /// <summary>
        /// Обновление строки для отображения (DisplayText) в зависимости от выбранного режима
        /// </summary>
        public void UpdateDisplayText(ZoneSprayDisplayMode mode)
        {
            // An empty cell shows no text in any mode; Count must already be current from
            // UpdateCountAndPercentage.
            if (Count == 0)
            {
                DisplayText = string.Empty;
                return;
            }

            switch (mode)
            {
                case ZoneSprayDisplayMode.Totals:
                    // Totals shows the same non-disabled figure as Count.
                    DisplayText = $"{VisiblePitchesCount - DisabledPitchesCount}";
                    break;
                case ZoneSprayDisplayMode.Percentage:
                    DisplayText = Percentage;
                    break;
                case ZoneSprayDisplayMode.AVG:
                    DisplayText = PitchesAVG;
                    break;
                case ZoneSprayDisplayMode.OBP:
                    DisplayText = PitchesOBP;
                    break;
                case ZoneSprayDisplayMode.SLG:
                    DisplayText = PitchesSLG;
                    break;
                case ZoneSprayDisplayMode.OPS:
                    DisplayText = PitchesOPS;
                    break;
                default:
                    // Unlisted modes fall back to the raw visible count, which includes disabled
                    // pitches.
                    DisplayText = $"{VisiblePitchesCount}";
                    break;
            }
        }
    }
}
