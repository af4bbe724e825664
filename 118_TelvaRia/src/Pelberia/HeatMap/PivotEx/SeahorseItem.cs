using System.Collections.Generic;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace Pelberia.HeatMap.PivotEx
{
    /// <summary>
    /// One item of the pivot over the heat map: its heat map data (zones, shots and the zone
    /// filters the predicates add and remove).
    /// </summary>
    public class SeahorseItem
    {
        private readonly HeatMapInfo _dataItem;

        public SeahorseItem(HeatMapInfo dataItem)
        {
            _dataItem = dataItem;
        }

        public HeatMapInfo GetDataItem() => _dataItem;

        /// <summary>
        /// The item's shots: with liveFiltered, only those the current filters let through.
        /// </summary>
        public IEnumerable<HeatMapShot> GetShots(bool liveFiltered) =>
            liveFiltered ? _dataItem.LiveFilteredShots : _dataItem.Shots;
    }
}
