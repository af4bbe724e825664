/*
 * Binds one shot-chart content item to the sport-specific adapter, so the chart can read and write
 * that item's shot position without knowing the sport. The adapter is created once, in the
 * constructor. When the factory returns null for an unsupported sport, SetShotPosition does
 * nothing and GetShotPoint returns null.
 */
using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Client.Controls.ShotChart.ViewModels;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters;

public class ShotChartMediaSourceAdapter : IShotChartMediaSourceAdapter
{
    private readonly IShotChartContent _shotChartContent;
    private readonly IShotChartAdapter? _shotChartAdapter;

    public ShotChartMediaSourceAdapter(IShotChartContent shotChartContent, PanelDescriptor contentPanel, IShotChartAdapterFactory shotChartAdapterFactory)
    {
        ContentPanel = contentPanel;
        _shotChartContent = shotChartContent;
        _shotChartAdapter = shotChartAdapterFactory.Create();
    }

    public void SetShotPosition(ShotLocation? point, ShotChartCourt? court)
    {
        _shotChartAdapter?.SetShotPosition(_shotChartContent, point, court);
    }

    public ShotPoint? GetShotPoint()
    {
        return _shotChartAdapter?.GetShotPoint(_shotChartContent);
    }

    public PanelDescriptor ContentPanel { get; }
    /// <summary>
    /// Read from the content on each access rather than stored here.
    /// </summary>
    public string? EditId => _shotChartContent.EditId;
}
