/*
 * Describes one event to create in a practice session: the player, segment, team, description and
 * video, plus one boolean for each basketball stat, such as shot attempts and makes, turnovers,
 * assists and rebounds.
 */
using Newtonsoft.Json;
namespace LanvaLix.Editor
{
    public sealed class CreatePracticeSessionEventRequest
    {
        public PracticeSessionEventPlayer Player { get; set; }
        public PracticeSessionEventSegment EventSegment { get; set; }
        public BasicMonikerRef Team { get; set; }
        public string Description { get; set; }      
        public PracticeSessionEventVideo Video { get; set; }
        /// <summary>
        /// The stat flags are independent booleans, so this type itself does not tie a Made flag to
        /// its Attempt flag.
        /// </summary>
        public bool Shot2Attempt { get; set; }
        public bool Shot2Made { get; set; }
        public bool Shot3Attempt { get; set; }
        public bool Shot3Made { get; set; }
        public bool FreeThrowAttempt { get; set; }
        public bool FreeThrowMade { get; set; }
        public bool Turnover { get; set; }
        public bool Assist { get; set; }
        public bool Block { get; set; }
        public bool Steal { get; set; }
        public bool Foul { get; set; }
        public bool OffensiveRebound { get; set; }
        public bool DefensiveRebound { get; set; }
    }
}
