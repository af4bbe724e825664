/*
 * On macOS only, registers a startup callback that reads the application's NativeMenu. If the
 * platform implementation of the window from MainWindow() exports a top-level native menu, the
 * callback sets the menu on it directly.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Platform;
using Avalonia.Platform;

namespace Pelberia.Controls
{
    public static class MacOSGlobalMenuHack
    {
        public static AppBuilder HackFixFirstTimeShowApplicationGlobalMenuBar(
            this AppBuilder builder)
        {
            if(!OperatingSystem.IsMacOS())
                return builder;
            
            return builder.AfterSetup(b => 
                b.Instance!.OnStartup(_ =>
                {
                    
                    var menu = NativeMenu.GetMenu(Application.Current!);
                    if (menu != null)
                    {
                        var info = Application.Current!.MainWindow()?.PlatformImpl;
                        if (info is INativeMenuExporterProvider { NativeMenuExporter: ITopLevelNativeMenuExporter exporter })
                            exporter.SetNativeMenu(menu);
                    }
                }));
        }
    }
}
