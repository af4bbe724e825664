/*
 * Declares how shot-chart content is read as a plotted shot point and court type, and how a chosen
 * location and court are written back to it.
 */
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters
{
    public interface IShotChartAdapter
    {
        ShotPoint GetShotPoint(IShotChartContent content);
        ShotChartCourt? GetCourtType(IShotChartContent content);
        void SetShotPosition(
            IShotChartContent content,
            ShotLocation point,
            ShotChartCourt? court);
    }
}
