/*
 * Extends DocumentRef with a player's name, batting order, position, handedness and jersey number.
 * Name is kept beside NameFirst and NameLast, and Position beside PositionRef, with nothing
 * linking either pair.
 */
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Consolidated.Source
{
    public class LineupEntry : DocumentRef
    {
        public string NameFirst { get; set; }

        public string NameLast { get; set; }

        public int BattingOrder { get; set; }

        public Position Position { get; set; }
        public PositionAttribute PositionAttribute { get; set; }
        public DocumentRef GamePlayerRef { get; set; }

        public string Name { get; set; }
        public LeftRight Bats { get; set; }
        public LeftRight Throws { get; set; }
        /// <summary>
        /// JerseyNumber is nullable, so null means no number was given, which is distinct from 0.
        /// </summary>
        public int? JerseyNumber { get; set; }
        public MonikerRef PositionRef { get; set; }
    }
}
