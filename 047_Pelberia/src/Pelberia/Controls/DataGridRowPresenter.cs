using Avalonia;
using Avalonia.Controls;

namespace Pelberia.Controls
{
    /// <summary>
    /// The cells area of a DataGridRow (its template part PART_RowPresenter): the frozen columns'
    /// panel on the left, then the other columns' panel inside a presenter that scrolls sideways
    /// with the grid.
    /// </summary>
    public class DataGridRowPresenter : Grid
    {
        public DataGridRowPresenter()
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*");

            FrozenCellsPanel = new Grid();
            CellsPanel = new Grid();
            ScrollPresenter = new DataGridRowScrollContentPresenter { Name = DataGridRow.RowScrollPresenterName, Content = CellsPanel };

            SetColumn(ScrollPresenter, 1);
            Children.Add(FrozenCellsPanel);
            Children.Add(ScrollPresenter);
        }

        public Panel FrozenCellsPanel { get; }

        public Panel CellsPanel { get; }

        public DataGridRowScrollContentPresenter ScrollPresenter { get; }

        internal void UpdateScrollInfo(Vector offset, Size viewPort)
        {
            ScrollPresenter.UpdateScrollInfo(offset, viewPort);
        }
    }
}
