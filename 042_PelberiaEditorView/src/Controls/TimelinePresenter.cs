using Pelberia.Client.Controls.Avalonia;

namespace Pelberia.Editor.View.Controls
{
    public class TimelinePresenter : BitmapViewPresenter
    {
        /// <summary>
        /// Adds nothing beyond BitmapViewPresenter; the separate type lets styles and the
        /// timeline drag-and-drop behaviours target the timeline canvas.
        /// </summary>
        public TimelinePresenter()
        {
        }
    }
}
