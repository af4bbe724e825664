/*
 * Names a competition within a league and sport, with a sort order, settings and an exhibition
 * flag.
 */
namespace LanvaLix.Sport
{
    public class Competition : ApiEntity, ISportBound
    {
        public string Name { get; set; }
        public MonikerRef League { get; set; }
        public DocumentRef Sport { get; set; }
        public bool Exhibition { get; set; }
        public int Order { get; set; }
        public Settings Settings { get; set; }
    }
}
