/*
 * Owns the macOS menu bar: the constructor installs a main menu whose first item carries the
 * application submenu. SetAppMenu and SetMenu render Avalonia menus into that submenu and into the
 * main menu.
 */
using AppKit;
using Avalonia.Controls;
using Pelberia.Editor.View.Services;

namespace Pelberia.Editor.Avalonia.Mac.Services;

public class NativeMenuHandler : INativeMenuHandler
{
    private NSMenu? _appMenu;
    private NSMenu? _mainMenu;
    private readonly NativeMenuRenderer _renderer = new NativeMenuRenderer();

    public NativeMenuHandler()
    {
        InitializeMainMenu();
        NSApplication.SharedApplication.MainMenu = _mainMenu;
    }

    public void SetAppMenu(NativeMenu appMenu)
    {
        _renderer.GetNativeMenu(appMenu, _appMenu);
    }

    public void SetMenu(NativeMenu menu)
    {
        _renderer.GetNativeMenu(menu, _mainMenu);
    }

    public void InitializeMainMenu()
    {
        var main = new NSMenu()
        {
            AutoEnablesItems = false
        };

        // macOS shows the first main-menu item as the application menu under the app's name, so
        // this title is not displayed.
        var item = new NSMenuItem("Does not matter");
        var menu = new NSMenu { AutoEnablesItems = false };
        main.AddItem(item);
        main.SetSubmenu(menu, item);

        _appMenu = menu;
        _mainMenu = main;
    }
}
