using Pelberia.Client.Controls.ShotChart.Enums;
using LanvaLix.Sport;

namespace Pelberia.Editor.ViewModel.Extensions
{
    public static class SportExtensions
    {
        public static ShotChartSport ToShotChartSport(this Sport sport) 
        {
            // Only this sport id maps to Unsupported; every other sport, including unknown ones, maps
            // to Basketball.
            if (sport.Id == "570aaedc46c5d11de0f8c0bc")
            {
                return ShotChartSport.Unsupported;
            }
            else
            {
                return ShotChartSport.Basketball;
            }
        }
    }
}
