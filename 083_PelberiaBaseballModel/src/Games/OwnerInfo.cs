/*
 * Pairs a user id with a team id to identify an owner; emptiness, hashing and ToString depend on
 * the user id alone, and a null User converts to Empty.
 */
namespace Pelberia.Baseball.Model.Games
{
	public struct OwnerInfo
	{
		public static readonly OwnerInfo Empty = default;

		public OwnerInfo(EntityId userId, EntityId teamId)
		{
			User = userId;
			Team = teamId;
		}

		public EntityId User { get; }

		public EntityId Team { get; }

		public bool IsEmpty => User.IsEmpty;

		public override int GetHashCode()
		{
			return User.GetHashCode();
		}

		public override string ToString()
		{
			return User;
		}

		public static implicit operator OwnerInfo(User user)
		{
			return user == null ? Empty : new OwnerInfo(user.Id, user.TeamId);
		}
	}
}
