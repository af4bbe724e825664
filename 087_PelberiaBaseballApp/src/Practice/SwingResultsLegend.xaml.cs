/*
 * Code-behind for a legend control that loads its XAML when constructed and holds every
 * PracticeSwingResult value in one static array.
 */
using System;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Controls;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.App.Practice;

public sealed partial class SwingResultsLegend : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Filled once when the type initializes, sorted by the enum's underlying values, and shared by
    /// all instances.
    /// </summary>
    public static readonly PracticeSwingResult[] SwingResults = Enum.GetValues<PracticeSwingResult>();

    public SwingResultsLegend()
    {
        InitializeComponent();
    }
}
