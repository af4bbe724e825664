/*
 * A scraped baseball game that adds a score, linescores and a doubleheader value.
 */
using System.Collections.Generic;

namespace LanvaLix.Scraped.Baseball
{
    public class Game : Core.Game
    {
        public Game()
        {
            // DoubleHeader starts at -1 rather than 0, so a value of 0 appears only when it is
            // assigned.
            DoubleHeader = -1;
        }
        
        public GameScore Score { get; set; }
        
        public List<Linescore> Linescore { get; set; }

        public int DoubleHeader { get; set; }
    }
}
