/*
 * Stores a text tag placed on a game event, tied to a tag hierarchy node, a team and a user, with
 * flags for user-made and deleted tags.
 */
namespace LanvaLix.Tagging
{
    using System;
    using LanvaLix.Sport;

    public class EventTag : ApiEntity, IEventTag
    {
        public int ObjectId { get; set; }

        /// <summary>
        /// Obsolete makes the compiler warn at each use; IsDeleted holds the deletion state
        /// instead.
        /// </summary>
        [Obsolete("Use isDeleted")]
        public bool Active { get; set; }

        public string Text { get; set; }
        public GameRef Game { get; set; }
        public SportEventRef Event { get; set; }
        public string TagHierarchyId { get; set; }
        public string NodeId { get; set; }
        public bool IsUserTag { get; set; }
        public MonikerRef Team { get; set; }
        public LanvaLix.Security.UserRef User { get; set; }
        public bool IsDeleted { get; set; }
    }
}
