/*
 * Reports, for a key event and a control, whether the key will be handled.
 */
using Avalonia.Controls;
using Avalonia.Input;

namespace Pelberia.Themes.Avalonia
{
    public interface IWillHandleKey
    {

        bool WillHandleKey(KeyEventArgs e, Control control);
    }
}
