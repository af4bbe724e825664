/*
 * Defines a fixed placeholder player named "Ghost B", with no handedness, no field position, and
 * shown by its last name.
 */
using System;

namespace Pelberia.Baseball.Model.Games;

public class GhostRunnerB : Player
{
	public GhostRunnerB(EntityId id, EntityId sport)
		: base(id, sport, "Ghost B", "Ghost B", Hand.None, Hand.None, DateTime.MinValue, null, null, null, null, null, null, FieldPosition.None)
		{ }

	public override string ToString() => LastName;
}
