/*
 * Declares a single parameterless Reset operation.
 */
namespace Pelberia.Common
{
	public interface IResetable
	{
		void Reset();
	}
}
