/*
 * Base that holds a count and a percentage for the stat classes deriving from it.
 */
namespace Pelberia.Baseball.Data.DataExport.PlayerStats
{
    public class CountPctBase
    {
        public int Count { get; set; }
        public double Pct { get; set; }
    }
}
