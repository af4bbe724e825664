/*
 * Describes one play-by-play entry: its text and up to two players taking part.
 */
namespace LanvaLix.Editor.BasketballIntegration {

    public class PlayByPlayInfo {

        public string Description { get; set; }

        public PlayerInfo PrimaryPlayer { get; set; }

        public PlayerInfo SecondaryPlayer { get; set; }

    }

}
