/*
 * Defines a fixed placeholder player named "Ghost C", with no handedness, no field position, and
 * shown by its last name.
 */
using System;

namespace Pelberia.Baseball.Model.Games;

public class GhostRunnerC : Player
{
	public GhostRunnerC(EntityId id, EntityId sport)
		: base(id, sport, "Ghost C", "Ghost C", Hand.None, Hand.None, DateTime.MinValue, null, null, null, null, null, null, FieldPosition.None)
		{ }

	public override string ToString() => LastName;
}
