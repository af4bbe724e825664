/*
 * Exposes one media source's shot position for writing and reading as a point, together with the
 * content panel it belongs to and a nullable edit id.
 */
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;
using Pelberia.Editor.Model;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters
{
    public interface IShotChartMediaSourceAdapter
    {
        void                         SetShotPosition(
            ShotLocation     point,
            ShotChartCourt? court);
        ShotPoint                    GetShotPoint();

        PanelDescriptor ContentPanel { get; }

        string? EditId { get; }
    }
}
