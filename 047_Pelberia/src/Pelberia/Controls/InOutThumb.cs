/*
 * A Thumb that marks pointer presses as handled after base processing, so ancestors do not receive
 * them unhandled.
 */
using Avalonia.Controls.Primitives;
using Avalonia.Input;

namespace Pelberia.Controls
{
    public class InOutThumb : Thumb
    {
        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            base.OnPointerPressed(e);
            e.Handled = true;
        }
    }
}
