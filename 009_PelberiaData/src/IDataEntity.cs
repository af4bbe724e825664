/*
 * Stored item with a string id and a text descriptor returned by GetDescriptor.
 */
namespace Pelberia.Data;

public interface IDataEntity
{
	string Id { get; }

	string GetDescriptor();
}
