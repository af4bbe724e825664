using Avalonia.Controls;
using Pelberia.Client.Controls.Avalonia;

namespace Pelberia.Editor.View.Controls
{
    public class ShotChartPresenter : BitmapViewPresenter, Behaviors.IDragInteractiveHost
    {
        /// <inheritdoc />
        public Pelberia.Client.Skia.Interfaces.IDragInteractive? DragInteractive => View as Pelberia.Client.Skia.Interfaces.IDragInteractive;

        /// <summary>
        /// Besides BitmapViewPresenter, it hands its canvas view to the drag-drop behaviours; the separate type lets styles target the shot
        /// chart.
        /// </summary>
        public ShotChartPresenter()
        {
           
        }
    }
}
