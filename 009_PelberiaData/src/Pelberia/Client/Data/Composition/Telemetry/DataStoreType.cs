/*
 * Kinds of data store: in-memory, offline and online.
 */
namespace Pelberia.Client.Data.Composition.Telemetry;

public enum DataStoreType
{
	InMemory,
	Offline,
	Online,
}
