/*
 * A shared practice session record holding the session id, the session type and a list of players.
 */
using System.Collections.Generic;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.Practice
{
    public class SharedPracticeSession : SharedEntity
    {
        public string PracticeSessionId { get; set; }
        public PracticeSessionType Type { get; set; }
        public List<Player> Players { get; set; }
    }
}
