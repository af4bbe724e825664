/*
 * Declares a two-value enumeration whose members get the default numbers, so AtBat is 0 and
 * EventEntities is 1.
 */
namespace Pelberia.BaseballLogger.Model {
	public enum SaveAtBatOptionsMode {
		AtBat,
		EventEntities
	}
}
