/*
 * Holds a player's separate pitcher and hitter notes as an entity whose id can start empty and be
 * assigned later with UpdateId.
 */
namespace Pelberia.Baseball.Model.Games
{
	public sealed class PlayerNote : Entity
	{
		public PlayerNote(EntityId id, string playerId, string pitcherNote, string hitterNote)
			: base(id)
		{
			PlayerId = playerId;
			// Blank notes given at construction are stored as null, while UpdateNote stores its
			// text unchanged.
			PitcherNote = string.IsNullOrWhiteSpace(pitcherNote) ? null : pitcherNote;
			HitterNote = string.IsNullOrWhiteSpace(hitterNote) ? null : hitterNote;
		}

		public PlayerNote(string playerId, string pitcherNote, string hitterNote)
			: this(EntityId.Empty, playerId, pitcherNote, hitterNote)
		{
		}

		public string PlayerId { get; private set; }

		private string FirstName { get; set; }

		private string LastName { get; set; }

		/// <summary>
		/// Names are set only through SetPlayerName; before that both parts are empty, leaving just
		/// the comma and space.
		/// </summary>
		public string FullName => $"{LastName}, {FirstName}";

		public string HitterNote { get; private set; }

		public string PitcherNote { get; private set; }

		public void SetPlayerName(string firstName, string lastName)
		{
			FirstName = firstName;
			LastName = lastName;
		}

		public void UpdateNote(bool isPitcherNote, string playerNote)
		{
			if (isPitcherNote)
			{
				PitcherNote = playerNote;
			}
			else
			{
				HitterNote = playerNote;
			}
		}

		public void UpdateId(string id)
		{
			Id = new EntityId(id);
		}
	}
}
