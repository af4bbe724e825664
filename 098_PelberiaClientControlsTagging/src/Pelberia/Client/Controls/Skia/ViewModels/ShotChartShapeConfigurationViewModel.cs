/*
 * Holds a shot chart shape's settings as a reactive view model. The ReactiveUI source generator
 * turns each [Reactive] field into a property that raises change notifications. The border and
 * fill members of the shape interfaces are forwarded explicitly to the inherited base properties.
 * A copy constructor fills it from any IShotChartShapeConfiguration.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using ReactiveUI.SourceGenerators;
using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Shapes.ViewModels;
using SkiaSharp;

namespace Pelberia.Client.Controls.Skia.ViewModels;

public partial class ShotChartShapeConfigurationViewModel : BorderedShapeConfigurationViewModel, IShotChartShapeConfiguration
{
    [Reactive]
    private bool _ShowZones;

    [Reactive]
    private string _ShotChartCourtType;

    [Reactive]
    private ShotLocation _ShotPosition;

    [Reactive] private bool _EnforceDisabled;
    [Reactive] private int _CourtRotationQuarters;

    public ICommand? ElementActionCommand { get; set; }

    /// <summary>
    /// Calls made through the interface read and write the same base-class values as direct calls,
    /// so both routes share one state.
    /// </summary>
    SKColor IShapeConfigurationWithBorder.BorderColor { get => base.BorderColor; set => base.BorderColor = value; }
    float IShapeConfigurationWithBorder.BorderColorTransparency { get => base.BorderColorTransparency; set => base.BorderColorTransparency = value; }

    ushort IShapeConfigurationWithBorderThickness.BorderThickness { get => base.BorderThickness; set => base.BorderThickness = value; }
    float IShapeConfigurationWithFill.FillTransparency { get => base.FillTransparency; set => base.FillTransparency = value; }

    /// <summary>
    /// base(other) copies the inherited settings, and the four shot chart values are copied here.
    /// EnforceDisabled and ElementActionCommand keep their defaults.
    /// </summary>
    public ShotChartShapeConfigurationViewModel(IShotChartShapeConfiguration other)
        : base(other)
    {
        ShotChartCourtType = other.ShotChartCourtType;
        ShotPosition = other.ShotPosition;
        ShowZones = other.ShowZones;
        CourtRotationQuarters = other.CourtRotationQuarters;
    }

    public ShotChartShapeConfigurationViewModel()
    {
    }
}
