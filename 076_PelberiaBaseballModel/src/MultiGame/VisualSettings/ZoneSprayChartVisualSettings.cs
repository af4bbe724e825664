/*
 * Holds the display options and saved selections for one zone spray chart as ReactiveUI
 * properties, so every assignment raises a change notification for anything bound to them. The
 * constructor fills in defaults and binds the instance to a chart for good. CreateCopy builds a
 * second instance on the same chart and fills it through CopyTo. GetSelections exports the saved
 * area arrays and the IDs of the selected pitches. The clean methods reset the selections, and
 * AreSavedAreaSelectionsEmpty tests whether any saved area is still set.
 */
using System;
using System.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Persistance;

namespace Pelberia.Baseball.Model.MultiGame.VisualSettings
{
    public partial class ZoneSprayChartVisualSettings : ReactiveObject
    {
        public ZoneSprayChartVisualSettings(IZoneSprayChart chart)
        {
            // Defaults are assigned before the null check, so a null chart throws only after they
            // are set. SprayScaleIndex, RangeSet, SelectedPitchesById and SelectedRowsTableState
            // keep their type defaults (0 or null).
            ChartType = ZoneSprayChartType.EqualPitchSpray;
            PitchViewType = ZoneSprayChartPitchViewType.Type;
            SprayViewType = ZoneSprayChartPitchViewType.Type;
            StrikeZoneDisplayMode = ZoneSprayDisplayMode.Totals;
            SprayDisplayMode = ZoneSprayDisplayMode.Percentage;
            InfieldSprayScaleIndex = 2;
            CurrentSizeIndex = 2;
            // Each saved area is a four-element array of zeros, which IsSavedAreaSelectionEmpty
            // treats as no selection.
            SavedAreaSelectionsZone = new double[4] { default, default, default, default };
            SavedAreaSelectionsSpray = new double[4] { default, default, default, default };
            SavedAreaSelectionsInfieldSpray = new double[4] { default, default, default, default };
            SelectedPitches = [];
            ShowBipOutLines = true;
            ArgumentNullException.ThrowIfNull(chart, nameof(chart));
            Chart = chart;
        }

        public IZoneSprayChart Chart { get; }

        [Reactive]
        public partial ZoneSprayChartType ChartType { get; set; }

        [Reactive]
        public partial ZoneSprayChartPitchViewType PitchViewType { get; set; }

        [Reactive]
        public partial ZoneSprayChartPitchViewType SprayViewType { get; set; }

        [Reactive]
        public partial ZoneSprayDisplayMode StrikeZoneDisplayMode { get; set; }

        [Reactive]
        public partial ZoneSprayDisplayMode SprayDisplayMode { get; set; }

        [Reactive]
        public partial RangeSet RangeSet { get; set; }

        [Reactive]
        public partial int SprayScaleIndex { get; set; }

        [Reactive]
        public partial int InfieldSprayScaleIndex { get; set; }

        [Reactive]
        public partial int CurrentSizeIndex { get; set; }

        [Reactive]
        public partial double[] SavedAreaSelectionsZone { get; set; }

        [Reactive]
        public partial double[] SavedAreaSelectionsSpray { get; set; }

        [Reactive]
        public partial double[] SavedAreaSelectionsInfieldSpray { get; set; }

        [Reactive]
        public partial IAtBatEventWrapper[] SelectedPitches { get; set; }

        [Reactive]
        public partial string[] SelectedPitchesById { get; set; }

        [Reactive]
        public partial SelectedRowsTableState SelectedRowsTableState { get; set; }

        [Reactive]
        public partial bool ShowBipOutLines { get; set; }

        /// <summary>
        /// Arrays are assigned by reference, so both instances share the same saved-area arrays
        /// afterwards. SelectedPitches and SelectedPitchesById are not copied, so the target keeps
        /// its own pitch selection.
        /// </summary>
        internal void CopyTo(ZoneSprayChartVisualSettings other)
        {
            other.ChartType = ChartType;
            other.PitchViewType = PitchViewType;
            other.RangeSet = RangeSet;
            other.SprayDisplayMode = SprayDisplayMode;
            other.SprayViewType = SprayViewType;
            other.StrikeZoneDisplayMode = StrikeZoneDisplayMode;
            other.CurrentSizeIndex = CurrentSizeIndex;
            other.SprayScaleIndex = SprayScaleIndex;
            other.InfieldSprayScaleIndex = InfieldSprayScaleIndex;
            other.SavedAreaSelectionsZone = SavedAreaSelectionsZone;
            other.SavedAreaSelectionsSpray = SavedAreaSelectionsSpray;
            other.SavedAreaSelectionsInfieldSpray = SavedAreaSelectionsInfieldSpray;
            other.SelectedRowsTableState = SelectedRowsTableState;
            other.ShowBipOutLines = ShowBipOutLines;
        }

        public ZoneSprayChartVisualSettings CreateCopy()
        {
            // The copy reuses this instance's Chart, because Chart is get-only and CopyTo cannot
            // set it.
            var copy = new ZoneSprayChartVisualSettings(Chart);
            CopyTo(copy);
            return copy;
        }

        public SelectedPitchesState GetSelections()
        {
            var state = new SelectedPitchesState
            {
                SavedAreaSelectionsZone = SavedAreaSelectionsZone,
                SavedAreaSelectionsSpray = SavedAreaSelectionsSpray,
                SavedAreaSelectionsInfieldSpray = SavedAreaSelectionsInfieldSpray,
                SelectedPitchesById = SelectedPitches?.Select(s => s.AtBatEvent.Id.Id).ToArray()
            };

            return state;
        }

        public void CleanChartAreaSelections()
        {
            // New arrays are assigned instead of zeroing the old ones in place. This raises change
            // notifications, and any copy that shares the old arrays keeps its values.
            SavedAreaSelectionsInfieldSpray = new double[4] { default, default, default, default };
            SavedAreaSelectionsSpray = new double[4] { default, default, default, default };
            SavedAreaSelectionsZone = new double[4] { default, default, default, default };
            SelectedPitches = [.. Enumerable.Empty<IAtBatEventWrapper>()];
            SelectedPitchesById = [.. Enumerable.Empty<string>()];
        }

        public void CleanSelections()
        {
            CleanChartAreaSelections();
        }

        public bool AreSavedAreaSelectionsEmpty()
        {
            return IsSavedAreaSelectionEmpty(SavedAreaSelectionsZone)
                && IsSavedAreaSelectionEmpty(SavedAreaSelectionsSpray)
                && IsSavedAreaSelectionEmpty(SavedAreaSelectionsInfieldSpray);
        }

        private static bool IsSavedAreaSelectionEmpty(double[] rect)
        {
            // A zero at index 2 or 3 alone makes the area count as empty. For example, {10, 20, 0,
            // 5} is empty, while {0, 0, 3, 4} is not. An array that is not all zeros must have at
            // least four elements.
            return rect.All(a => a == default) || rect[2] == 0 || rect[3] == 0;
        }
    }
}
