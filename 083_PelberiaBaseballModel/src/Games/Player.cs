using System;
using System.Collections.Generic;

namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// A player as the model knows it. Players order by FullName, so a blank player sorts first.
    /// </summary>
    public class Player : Entity, IComparable<Player>
    {
        public Player(EntityId id, EntityId sport, string firstName, string lastName, Hand leftRight, Hand throwingHand,
            DateTime? birthDate = null, int? weight = null, int? height = null, string birthPlace = null, string homeTown = null, string homeState = null,
            Country country = null, FieldPosition position = FieldPosition.Unknown, int? number = null)
            : base(id)
        {
            Sport = sport;
            FirstName = firstName ?? String.Empty;
            LastName = lastName ?? String.Empty;
            PitchHand = leftRight;
            BatHand = throwingHand;
            BirthDate = birthDate;
            Weight = weight ?? 0;
            Height = height ?? 0;
            BirthPlace = birthPlace;
            HomeTown = homeTown;
            HomeState = homeState;
            Country = country;
            Position = position;
            Number = number;
        }

        /// <summary>
        /// A player known only by id and sport, such as a fake player made up for a game.
        /// </summary>
        public Player(EntityId id, EntityId sport)
            : this(id, sport, null, null, Hand.Unknown, Hand.Unknown, null, null, null)
        {
        }

        public EntityId Sport { get; }

        public string FirstName { get; }

        public string LastName { get; }

        public string FullName => $"{FirstName} {LastName}".Trim();

        public Hand PitchHand { get; set; }

        public Hand BatHand { get; set; }

        public DateTime? BirthDate { get; }

        public int Weight { get; }

        public int Height { get; }

        public string BirthPlace { get; }

        public string HomeTown { get; }

        public string HomeState { get; }

        public Country Country { get; }

        public FieldPosition Position { get; set; }

        public int? Number { get; set; }

        public OwnerInfo Owner { get; set; }

        public List<ExternalSourceId> ExternalSourceIds { get; set; } = new List<ExternalSourceId>();

        public SourceInfo SourceInfo { get; set; }

        public int CompareTo(Player other) => other == null ? 1 : String.Compare(FullName, other.FullName, StringComparison.CurrentCultureIgnoreCase);

        public override string ToString() => FullName;

        /// <summary>The seasons and leagues the player played, as loaded for the data filter.</summary>
        public PlayerHistory History => _history ??= new PlayerHistory(Id);

        private PlayerHistory _history;
    }
}
