using Avalonia.Controls;
using Pelberia.Client.Controls.Avalonia;

namespace Pelberia.Editor.View.Controls
{
    public class ShotChartPresenter : BitmapViewPresenter
    {
        /// <summary>
        /// Adds nothing beyond BitmapViewPresenter; the separate type lets styles target the shot
        /// chart.
        /// </summary>
        public ShotChartPresenter()
        {
           
        }
    }
}
