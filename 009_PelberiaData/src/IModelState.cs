/*
 * Model state with a read-only transient Guid and a settable unsigned version number.
 */
namespace Pelberia.Data;

public interface IModelState
{
	Guid TransientId { get; }

	uint Version { get; set; }
}
