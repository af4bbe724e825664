/*
 * Lists the application's windows that implement INativeMenuWindow and show in the taskbar, in the
 * reverse of the order Windows() returns them, and brings a given window to the front by
 * delegating to the window itself.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Pelberia.Editor.Services;
using Pelberia.Editor.ViewModel.Interfaces.Dialog;

namespace Pelberia.Editor.View.Services
{
    public class WindowsService : ServiceBase, IWindowsService
    {
        public IEnumerable<INativeMenuWindow> GetNativeMenuWindows()
        {
            return Application.Current
                .Windows()
                .OfType<INativeMenuWindow>()
                .Where(w => w.ShowInTaskbar)
                .Reverse();
        }

        public void BringWindowToFront(INativeMenuWindow window)
        {
            window.BringWindowToFront();
        }
    }
}
