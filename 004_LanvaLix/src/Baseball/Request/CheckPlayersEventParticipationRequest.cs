using System;
using System.Collections.Generic;

namespace LanvaLix.Baseball.Request
{
    /// <summary>
    /// Asks which of the given players took part in events of a team between two dates.
    /// </summary>
    public class CheckPlayersEventParticipationRequest
    {
        public List<string> PlayerIds { get; set; }
        public string TeamId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
