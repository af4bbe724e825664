using Pelberia.Client.Controls.ShotChart.Enums;
using LanvaLix.Sport;

namespace Pelberia.Editor.ViewModel.Extensions
{
    public static class SportExtensions
    {
        public static ShotChartSport ToShotChartSport(this Sport sport) 
        {
            // Only basketball (the sport id the report data service's shot chart check names) has
            // shot charts; every other sport is unsupported.
            if (sport.Id == "570aaedc46c5d11de0f8c0bc")
            {
                return ShotChartSport.Basketball;
            }
            else
            {
                return ShotChartSport.Unsupported;
            }
        }
    }
}
