/*
 * A single-method contract that returns an id as a string.
 */
namespace Pelberia.Data.OfflineSupport;

public interface IdFactory
{
	string CreateId();
}
