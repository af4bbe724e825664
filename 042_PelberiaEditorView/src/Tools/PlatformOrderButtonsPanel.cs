using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Layout;

namespace Pelberia.Editor.View.Tools;

/// <summary>
/// A row of dialog buttons in the order of the platform: as written (the accepting button first)
/// on Windows and Linux, reversed on macOS, where the accepting button comes last.
/// </summary>
public class PlatformOrderButtonsPanel : StackPanel
{
    public PlatformOrderButtonsPanel()
    {
        Orientation = Orientation.Horizontal;
        Spacing = 8;
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        if (!OperatingSystem.IsMacOS())
            return;

        var buttons = Children.ToList();
        Children.Clear();
        buttons.Reverse();
        Children.AddRange(buttons);
    }
}
