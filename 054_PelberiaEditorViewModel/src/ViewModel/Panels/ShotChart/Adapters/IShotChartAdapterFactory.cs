/*
 * Reports a shot-chart sport value and creates shot-chart adapters on request.
 */
using Pelberia.Client.Controls.ShotChart.Enums;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters
{
    public interface IShotChartAdapterFactory
    {
        ShotChartSport GetSport();
        IShotChartAdapter Create();
    }
}
