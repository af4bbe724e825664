/*
 * Gives BitmapViewPresenter its own type, adding no behaviour.
 */
using Pelberia.Client.Controls.Avalonia;

namespace Pelberia.Editor.View.Controls
{
    public class SliderPresenter : BitmapViewPresenter
    {
        public SliderPresenter()
        {
          
        }
    }
}
