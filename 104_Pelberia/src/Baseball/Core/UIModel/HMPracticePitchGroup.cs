/*
 * Extends a practice pitch group with heat-map data: the cell it belongs to, zone definitions
 * keyed by group name, reactive size and type indices, and batting figures. StateChanged first
 * lets the base class refresh its visible and disabled counts, then derives hits, at-bats and BA
 * from the visible pitches. UpdateCountAndPercentage turns those counts plus the totals set from
 * outside into Count and Percentage. UpdateDisplayText then picks one of these or a preformatted
 * stat string for the cell label, so it should run after the counts are updated. The reactive
 * properties notify bindings when they change.
 */
using System;
using System.Reactive.Subjects;
using System.Collections.Generic;
using Avalonia;
using ReactiveUI;
using System.Linq;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.UIModel.HeatMap;
using Pelberia.Core.HeatMap;

namespace Pelberia.Baseball.Core.UIModel
{
    public class HMPracticePitchGroup: PracticePitchGroup
    {
        /// <summary>
        /// Holds one zone per zones-group name; AddZone replaces any earlier entry for the same
        /// name.
        /// </summary>
        private Dictionary<string, IZoneDefinition> Zones { get; } = new Dictionary<string, IZoneDefinition>();
        public HMPracticePitchGroup(HMCell cell) 
        {
            Cell = cell;
        }
        public HMCell Cell { get; private set; }
        
        public IZoneDefinition GetZoneFor(string zonesGroup)
        {
            // Throws KeyNotFoundException when no zone was added for zonesGroup.
            return Zones[zonesGroup];
        }

        public void AddZone(string zonesGroup, IZoneDefinition zone)
        {
            Zones[zonesGroup] = zone;
        }
        #region VisualPosition

        private RelativePoint _visualPosition;
        public new RelativePoint VisualPosition 
        {
            get { return _visualPosition; }
            set { this.RaiseAndSetIfChanged(ref _visualPosition, value); }
        }
        #endregion
        // UI settings
        public HMPitchUISettings UISettings { get; set; }

        #region SizeIndex

        private int _sizeIndex = 0;

        public int SizeIndex
        {
            get { return _sizeIndex; }
            set { this.RaiseAndSetIfChanged(ref _sizeIndex, value); }
        }
        #endregion
        #region TypeIndex

        private int _typeIndex = 0;

        public int TypeIndex
        {
            get { return _typeIndex; }
            set { this.RaiseAndSetIfChanged(ref _typeIndex, value); }
        }
        #endregion

        public override void StateChanged()
        {
            base.StateChanged();

            // Only visible pitches count here, disabled ones included; a pitch is a hit when its
            // swing result maps to one.
            HitsCount = VisiblePitches.Count(p => PracticeSwingResultMapper.IsHit(p.Pitch.SwingResult));
            // Several pitches can share one at-bat, so at-bats are counted as distinct AtBat
            // values; for example, 5 visible pitches from 3 at-bats give 3.
            AtBatsCount = VisiblePitches.Select(p => p.Pitch.AtBat).Distinct().Count();
            // BA is scaled by 100 and rounded to two places, so 3 hits over 8 at-bats give 37.5;
            // with no at-bats it is 0 instead of dividing by zero.
            BA = RoundStat(AtBatsCount != 0 ? 100.0 * HitsCount / AtBatsCount : 0.0);
        }
        private static double RoundStat(double value)
        {
            return Math.Round(value, 2);
        }
        #region BA

        private double _ba = 0;

        public double BA
        {
            get { return _ba; }
            set { this.RaiseAndSetIfChanged(ref _ba, value); }
        }
        #endregion
        #region HitsCount

        private int _hitsCount = 0;

        public int HitsCount
        {
            get { return _hitsCount; }
            set { this.RaiseAndSetIfChanged(ref _hitsCount, value); }
        }
        #endregion
        #region AtBatsCount

        private int _atBatsCount = 0;

        public int AtBatsCount
        {
            get { return _atBatsCount; }
            set { this.RaiseAndSetIfChanged(ref _atBatsCount, value); }
        }
        #endregion
        #region Count

        private int _count;

        public int Count
        {
            get { return _count; }
            // Set only by UpdateCountAndPercentage, so it lags behind StateChanged until that
            // method runs.
            private set { this.RaiseAndSetIfChanged(ref _count, value); }
        }
        #endregion
        #region Percentage

        private string _percentage;

        public string Percentage
        {
            get { return _percentage; }
            set { this.RaiseAndSetIfChanged(ref _percentage, value); }
        }
        #endregion
        #region PitchesAVG

        /// <summary>
        /// The four stat strings are stored preformatted; nothing in this class computes them, and
        /// UpdateDisplayText only shows them.
        /// </summary>
        private string _pitchesAVG;

        public string PitchesAVG
        {
            get { return _pitchesAVG; }
            set { this.RaiseAndSetIfChanged(ref _pitchesAVG, value); }
        }
        #endregion
        #region PitchesOBP

        private string _pitchesOBP;

        public string PitchesOBP
        {
            get { return _pitchesOBP; }
            set { this.RaiseAndSetIfChanged(ref _pitchesOBP, value); }
        }
        #endregion
        #region PitchesSLG

        private string _pitchesSLG;

        public string PitchesSLG
        {
            get { return _pitchesSLG; }
            set { this.RaiseAndSetIfChanged(ref _pitchesSLG, value); }
        }
        #endregion
        #region PitchesOPS

        private string _pitchesOPS;

        public string PitchesOPS
        {
            get { return _pitchesOPS; }
            set { this.RaiseAndSetIfChanged(ref _pitchesOPS, value); }
        }
        #endregion

        public void UpdateCountAndPercentage()
        {
            // Counts the enabled visible pitches; disabled pitches are counted only among visible
            // ones, so this is never negative.
            Count = VisiblePitchesCount - DisabledPitchesCount;

            // The denominator is the enabled total, TotalPitchesCount minus
            // TotalDisabledPitchesCount, and guarding it here keeps the division below from
            // dividing by zero.
            if (Count == 0 || TotalPitchesCount - TotalDisabledPitchesCount == 0)
            {
                Percentage = "0%";
            }
            else
            {
                var percent = 0;
                if (VisiblePitchesCount > 0)
                {
                    // Math.Round uses banker's rounding, and any non-empty share is shown as at
                    // least 1%: 2 of 400 enabled pitches give 0.5, which rounds to 0 and is lifted
                    // to 1%, while 30 of 120 give 25%.
                    percent = (int)Math.Round((VisiblePitchesCount - DisabledPitchesCount) * 100.0 / (TotalPitchesCount - TotalDisabledPitchesCount));
                    if (percent == 0)
                        percent = 1;
                }
                Percentage = $"{percent}%";
            }
        }

        public void UpdateDisplayText(ZoneSprayDisplayMode mode)
        {
            // An empty group shows no label at all, whatever the mode.
            if (Count == 0)
            {
                DisplayText = string.Empty;
                return;
            }

            // Reads Count and Percentage as left by UpdateCountAndPercentage, so call that first
            // or the text is stale.
            switch (mode)
            {
                case ZoneSprayDisplayMode.Totals:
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
                    // Other modes show every visible pitch with disabled ones included, unlike
                    // Totals, which subtracts them.
                    DisplayText = $"{VisiblePitchesCount}";
                    break;
            }
        }
    }
}
