/*
 * Embeds a shot chart view in a canvas shape: it keeps the view in step with the shape's
 * configuration and bounds, draws it, and turns clicks into shot positions. The constructor builds
 * the view and its view model, then subscribes to configuration properties so that each change
 * flows into the view or view model. Clicks reach ExecuteCommand, which writes ShotPosition back
 * to the configuration; the ShotPosition subscription then redraws the point. Mouse releases on
 * the zones or rotate icons also write to the configuration and reach the view the same way.
 */
using System.Diagnostics;
using ReactiveUI;
using SkiaSharp;
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Telemetry;
using Activity = System.Diagnostics.Activity;
using Keys = Pelberia.Client.Controls.ShotChart.Telemetry.Keys;

namespace Pelberia.Client.Skia.Shapes.Abstraction;

public class ShotChartShapeState : BaseShapeState, IShotChartShapeState
{
    internal Controls.ShotChart.ShotChartView ShotChartView { get; set; }
    /// <summary>
    /// Border thickness plus two on every side, so a border of 3 gives a padding of 5;
    /// Configuration must be set.
    /// </summary>
    public override Thickness Padding => new((ushort)(Configuration!.BorderThickness + 2));
    public IShotChartShapeConfiguration? Configuration => (IShotChartShapeConfiguration?)Shape.Configuration;
    public override bool IsEnabled => !Configuration!.EnforceDisabled;
    public bool ShowCourtTypeLabel
    {
        get => ShotChartView.ShowCourtTypeLabel;
        set => ShotChartView.ShowCourtTypeLabel = value;
    }

    public ShotChartShapeState(IActionableShape shape) : base(shape)
    {
        ShotChartView = new Controls.ShotChart.ShotChartView
        {
            ShowLegend = false,
            ShowDeleteIcon = true,
            ShowZonesIcon = true,
            ShowRotateIcon = true,
            ShowZonesLabels = false,
            ShowCourtTypeLabel = true,
        };
        // Forwards the view's own invalidations so the shape is repainted when the chart changes.
        ShotChartView.Invalidated += _ => OnInvalidateVisual();
        var viewModel = new ShotChartViewModel
        {
            Zoning = ShotChartZoning.Zones16,
            ForceShowPoints = true,
            Sport = Controls.ShotChart.Enums.ShotChartSport.Basketball
        };
        ShotChartView.ViewModel = viewModel;

        // Without a shot chart configuration no subscriptions are made and the view keeps the
        // defaults set above; WhenAnyValue also emits each current value once on subscribing.
        if (shape.Configuration is IShotChartShapeConfiguration configuration)
        {
            configuration
                .WhenAnyValue(c => c.ShotPosition)
                .Subscribe(UpdateShotPosition);
            configuration
                .WhenAnyValue(c => c.ShotChartCourtType)
                .Subscribe(court =>
                {
                    // A court name that doesn't parse falls back to the NBA court.
                    if (Enum.TryParse(typeof(ShotChartCourt), court, out var value))
                    {
                        ShotChartView.ViewModel.Court = (ShotChartCourt)value;
                    }
                    else
                    {
                        ShotChartView.ViewModel.Court = ShotChartCourt.Chart0NbaCourt;
                    }
                });
            configuration
                .WhenAnyValue(c => c.ShowZones)
                .Subscribe(showZones =>
                {
                    ShotChartView.ViewModel.Zoning = showZones ? ShotChartZoning.Zones16 : ShotChartZoning.None;
                });
            configuration
                .WhenAnyValue(c => c.CourtRotationQuarters)
                .Subscribe(quarters =>
                {
                    ShotChartView.CourtRotationQuarters = quarters;
                });
        }

        // Reapply layout on shape bounds change
        shape
            .WhenAnyValue(x => x.Bounds)
            .Subscribe(bounds => ShotChartView.Layout(bounds));
    }

    public override void DrawContent(SKCanvas canvas, SKPaint paint, bool isEditing)
    {
        base.DrawContent(canvas, paint, isEditing);
        // The delete icon shows only outside editing and only when a shot exists.
        ShotChartView.ShowDeleteIcon = !isEditing && Configuration!.ShotPosition != null;
        ShotChartView.Render(canvas, default, Layout.RenderLayerType.Background);

        // The disabled overlay is drawn after the chart, so it covers the whole layout frame.
        if (!IsEnabled)
        {
            using var overlayPaint = new SKPaint
                {
                    Color = Controls.ShotChart.Controls.ShotChartThemeBase.DisabledOverlayColor,
                    Style = SKPaintStyle.Fill
                };
            canvas.DrawRect(ShotChartView.LayoutFrame, overlayPaint);
        }
    }

    public override void ExecuteCommand(ExecuteShapeCommandArgs executionArgs)
    {
        // A click on the delete icon wins over everything else: it clears the shot and reports a
        // null location and court.
        if (ShotChartView.IsDeleteIconHovered)
        {
            Configuration!.ShotPosition = null;
            Configuration!.ElementActionCommand?.Execute(new ShotChartShapeActionData(Shape.Id, Shape, null, null));
        }
        else if (!ShotChartView.IsShowZonesIconHovered && !ShotChartView.IsRotateIconHovered && executionArgs.Point.HasValue)
        {
            // Clicks on the zones or rotate icons are skipped here because OnMouseReleased handles
            // them.
            var vector = executionArgs.Point.Value;
            var relative = ShotChartView.TranslateToRelative(vector);

            // Points outside the chart are dropped without notifying the command.
            if (ValidatePosition(relative))
            {
                Configuration!.ShotPosition = relative;
                Configuration!.ElementActionCommand?.Execute(new ShotChartShapeActionData(Shape.Id, Shape, relative, ShotChartView.ViewModel.Court));
            }
        }
    }

    /// <summary>
    /// Both bounds are inclusive: (1, 0) is accepted, while (1.2, 0.5) is rejected on X before Y is
    /// read.
    /// </summary>
    private static bool ValidatePosition(ShotLocation relative)
    {
        var x = relative.X;
        var valid = x >= 0 && x <= 1;
        if (!valid)
        {
            return false;
        }

        var y = relative.Y;
        return y >= 0 && y <= 1;
    }

    public void OnMouseMoved(Skia.Interfaces.MouseEventData eventData)
    {
        ShotChartView.MouseMove(eventData);
    }

    public void OnMouseReleased(Skia.Interfaces.MouseEventData eventData)
    {
        if (ShotChartView.IsShowZonesIconHovered)
        {
            Configuration!.ShowZones = !Configuration.ShowZones;
            // Returning keeps a single release from both toggling zones and rotating.
            return;
        }

        if (ShotChartView.IsRotateIconHovered)
        {
            // Cycles through 0 to 3, so 3 wraps back to 0.
            Configuration!.CourtRotationQuarters = (Configuration.CourtRotationQuarters + 1) % 4;
        }
    }
    
    /// <summary>
    /// Replaces all points with one point under a new id on every change; null clears the chart.
    /// </summary>
    private void UpdateShotPosition(ShotLocation? pos)
    {
        if (pos != null)
        {
            // The telemetry activity covers only the setting of a point, not its clearing.
            using var activity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.ShotChart.SetShotPoint);
            var shotPoint = new ShotPoint(Guid.NewGuid(), pos, ShotPointType.Default);
            ShotChartView.ViewModel.SetShotPoints([shotPoint]);
            activity?.SetStatus(ActivityStatusCode.Ok);
        }
        else
        {
            ShotChartView.ViewModel.SetShotPoints([]);
        }
    }
}
