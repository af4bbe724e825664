/*
 * Native menu item titled "Edit" that runs the command it is given.
 */
using System.Windows.Input;
using Avalonia.Controls;

namespace Pelberia.Editor.View.Controls
{
    public class EditMenuItem : NativeMenuItem
    {
        public EditMenuItem(ICommand command)
        {
            Header = "Edit";
            Command = command;
        }
    }
}
