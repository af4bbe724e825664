/*
 * Describes an invite addressed to one recipient for one sport, listing the game ids it covers.
 */
using System.Collections.Generic;

namespace Pelberia.Video.Express.Models
{
    public class CreateFilmExchangeInvite
    {
        public string ToName { get; set; }
        public string ToEmail { get; set; }
        public uint SportId { get; set; }
        /// <summary>
        /// Null and empty are distinct values for this list.
        /// </summary>
        public List<uint> GameIds { get; set; }
        public bool IsGameVideo { get; set; }
    }
}
