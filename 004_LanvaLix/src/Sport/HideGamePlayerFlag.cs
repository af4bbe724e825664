/*
 * Stored entity that flags one player as hidden for a given season and league.
 */
namespace LanvaLix.Sport
{
    public class HideGamePlayerFlag : ApiEntity
    {
        public DocumentRef Player { get; set; }
        public DocumentRef Season { get; set; }
        public DocumentRef League { get; set; }
    }
}
