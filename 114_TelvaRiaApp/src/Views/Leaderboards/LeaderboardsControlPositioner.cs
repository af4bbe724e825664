/*
 * Swaps the grid cells of the division and conference controls found in the filter view. The
 * constructor records each control's starting column and row together with its partner control,
 * and these records stay fixed as the original cells. UpdatePosition handles both records. With
 * swapping on, each control moves into its partner's original cell. With swapping off, both
 * controls return to their own cells. Because the cells are read only at construction, the
 * positioner must be created after the view's XAML is loaded.
 */
using Avalonia.Controls;
using System.Collections.Generic;
using System.Linq;

namespace TelvaRia.App.Views.Leaderboards
{
    public class LeaderboardsControlPositioner
    {
        /// <summary>
        /// Holds two entries, each naming the other entry's control as its replacement. Every
        /// lookup with First depends on both controls being present here.
        /// </summary>
        private List<ControlGridPosition> _controlsPositions;

        public LeaderboardsControlPositioner(LeaderboardsFilterView view)
        {
            var divisionControl = view.FindControl<Control>("drdDivision");
            var conferenceControl = view.FindControl<Control>("drdConference");

            _controlsPositions = new List<ControlGridPosition>
            {
                GetControlGridPosition(divisionControl, conferenceControl),
                GetControlGridPosition(conferenceControl, divisionControl)
            };
        }

        public void UpdatePosition(bool swapPosition)
        {
            // The second pass assigns the same pair of cells from the other side, so the end
            // result matches the first pass.
            foreach (var position in _controlsPositions)
                UpdateControlPosition(position.Control, swapPosition);
        }

        private void UpdateControlPosition(Control control, bool swapPosition)
        {
            ControlGridPosition replacementPosition;
            ControlGridPosition controlPosition;
            Control replacementControl;

            if (swapPosition)
            {
                // For the swap, the control takes its partner's recorded cell and the partner
                // takes the control's. For example, division at column 0 and conference at column
                // 1 end up at columns 1 and 0.
                replacementPosition = _controlsPositions.First(cp => cp.Control.Equals(control));
                controlPosition = _controlsPositions.First(cp => cp.Control.Equals(replacementPosition.ReplacementControl));
                replacementControl = replacementPosition.ReplacementControl;
            }
            else
            {
                // Without the swap, each control gets its own recorded cell back.
                controlPosition = _controlsPositions.First(cp => cp.Control.Equals(control));
                replacementPosition = _controlsPositions.First(cp => cp.Control.Equals(controlPosition.ReplacementControl));
                replacementControl = controlPosition.ReplacementControl;
            }
            Grid.SetColumn(control, controlPosition.Column);
            Grid.SetRow(control, controlPosition.Row);
            Grid.SetColumn(replacementControl, replacementPosition.Column);
            Grid.SetRow(replacementControl, replacementPosition.Row);
        }

        private ControlGridPosition GetControlGridPosition(Control control, Control replacementControl)
        {
            // The column and row read here are the ones the XAML set, and they serve as the
            // original cells from then on.
            return new ControlGridPosition
            {
                Control = control,
                ReplacementControl = replacementControl,
                Column = Grid.GetColumn(control),
                Row = Grid.GetRow(control)
            };
        }

        private class ControlGridPosition
        {
            public Control Control { get; set; }
            public Control ReplacementControl { get; set; }
            public int Column { get; set; }
            public int Row { get; set; }
        }
    }
}
