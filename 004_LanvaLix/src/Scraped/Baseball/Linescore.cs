/*
 * Holds the away and home values for one linescore entry.
 */
namespace LanvaLix.Scraped.Baseball
{
    public class Linescore
    {
        public int Away { get; set; }
        
        public int Home { get; set; }
    }
}
