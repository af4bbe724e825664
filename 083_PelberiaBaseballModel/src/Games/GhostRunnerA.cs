/*
 * Defines a fixed placeholder player named "Ghost A", with no handedness, no field position, and
 * shown by its last name.
 */
using System;

namespace Pelberia.Baseball.Model.Games;

public class GhostRunnerA : Player
{
	public GhostRunnerA(EntityId id, EntityId sport)
		: base(id, sport, "Ghost A", "Ghost A", Hand.None, Hand.None, DateTime.MinValue, null, null, null, null, null, null, FieldPosition.None)
		{ }

	public override string ToString() => LastName;
}
