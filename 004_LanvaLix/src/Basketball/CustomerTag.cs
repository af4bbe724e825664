/*
 * Holds one user-made text tag tied to a team, user, game and sport event, exposed as an API
 * entity through the tagging interface.
 */
using LanvaLix.Sport;
using LanvaLix.Tagging;
using IEventTag = LanvaLix.Tagging.IEventTag;

namespace LanvaLix.Basketball
{
    public class CustomerTag : ApiEntity, IEventTag
    {
        public int ObjectId { get; set; }

        public bool Active { get; set; }

        public string Text { get; set; }

        public MonikerRef Team { get; set; }
        
        public Security.UserRef User { get; set; }

        public GameRef Game { get; set; }

        public SportEventRef Event { get; set; }

    }

}
