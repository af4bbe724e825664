using Avalonia;
using Avalonia.Controls.Presenters;

namespace Pelberia.Controls
{
    /// <summary>
    /// DataGrid items presenter.
    /// </summary>
    public class DataGridItemsPresenter : ItemsPresenter
    {
        /// <summary> Arranges and sizes the panel and items.</summary>
        /// <param name="finalRect">The final area within the parent that the panel should use to arrange itself and its children.</param>
        protected override void ArrangeCore(Rect finalRect)
        {
            // X is forced to 0 so that horizontal offset does not shift the panel; row presenters
            // do their own horizontal scrolling.
            base.ArrangeCore(finalRect.WithX(0));
        }
    }
}
