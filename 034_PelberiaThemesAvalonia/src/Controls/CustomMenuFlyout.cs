using System;
using Avalonia.Controls;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// The menu flyout of the themed buttons (toolbar and panel header menus); it is styled through its
/// presenter classes and otherwise behaves as a plain menu flyout.
/// </summary>
public class CustomMenuFlyout : MenuFlyout
{
}
