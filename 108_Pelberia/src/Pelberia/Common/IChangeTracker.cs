/*
 * Exposes a single flag telling whether an object has changes.
 */
namespace Pelberia.Common
{
	public interface IChangeTracker
	{
		bool HasChanges { get; }
	}
}
