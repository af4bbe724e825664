/*
 * Returns a collection name for a type argument.
 */
namespace Pelberia.Data.OfflineSupport;

public interface ICollectionNamer
{
	string GetCollectionName<T>();
}
