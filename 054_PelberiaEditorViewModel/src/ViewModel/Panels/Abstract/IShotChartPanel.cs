/*
 * Marks a panel that exposes one read-only shot-chart view model.
 */
using Pelberia.Client.Controls.ShotChart.ViewModels;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Abstract
{
    public interface IShotChartPanel
    {
        ShotChartViewModel ShotChart { get; }
    }
}
