/*
 * A basketball player that adds a number, a pro debut date, a college and a position; the number
 * and debut date are nullable.
 */
using System;

namespace LanvaLix.Scraped.Basketball
{
    public class Player : Core.Player
    {
        public int? Number { get; set; }
        
        public DateTime? ProDebut { get; set; }

        public string College { get; set; }

        public string Position { get; set; }
    }
}
