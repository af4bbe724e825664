/*
 * A player's entry in a lineup, extending DocumentRef with names, batting order, position,
 * handedness, jersey number and a separate game-player reference.
 */
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;
using Position = LanvaLix.Baseball.Consolidated.Source.Position;

namespace Pelberia.Baseball.DataContracts.Source
{
    public class LineupEntry : DocumentRef
    {
        /// <summary>
        /// NameFirst, NameLast and Name are all stored; nothing here builds Name from the other
        /// two.
        /// </summary>
        public string NameFirst {
            get;
            set;
        }
        public string NameLast {
            get;
            set;
        }
        /// <summary>
        /// BattingOrder is a plain int, so an entry without one reads as 0.
        /// </summary>
        public int BattingOrder {
            get;
            set;
        }

        /// <summary>
        /// The alias makes this the Consolidated.Source Position; PositionRef below is a separate
        /// moniker that is not kept in sync with it.
        /// </summary>
        public Position Position {
            get;
            set;
        }

        public PositionAttribute PositionAttribute {
            get;
            set;
        }

        /// <summary>
        /// A second DocumentRef, distinct from the one this class inherits.
        /// </summary>
        public DocumentRef GamePlayerRef {
            get;
            set;
        }

        public string Name {
            get;
            set;
        }

        public LeftRight Bats {
            get;
            set;
        }

        public LeftRight Throws {
            get;
            set;
        }

        public int? JerseyNumber {
            get;
            set;
        }

        public MonikerRef PositionRef {
            get;
            set;
        }
    }
}
