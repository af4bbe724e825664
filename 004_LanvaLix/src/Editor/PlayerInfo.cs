/*
 * Player reference extended with an optional number and a home-side flag.
 */
namespace LanvaLix.Editor {

    public class PlayerInfo : Sport.PlayerRef {
        public int? Number { get; set; }
        public bool IsHome { get; set; }
    }

}
