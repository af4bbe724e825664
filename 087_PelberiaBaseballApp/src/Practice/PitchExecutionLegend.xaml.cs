/*
 * Code-behind for a legend control that loads its XAML when constructed and holds every
 * PitchExecution value in one static array.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Pelberia.Baseball.Controls;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.App.Practice;

public sealed partial class PitchExecutionLegend : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Filled once when the type initializes, sorted by the enum's underlying values, and shared by
    /// all instances.
    /// </summary>
    public static readonly PitchExecution[] PitchExecutions = Enum.GetValues<PitchExecution>();

    public PitchExecutionLegend()
    {
        InitializeComponent();
    }
}
