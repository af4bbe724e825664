namespace Pelberia.Api.Commands
{
	/// <summary>
	/// Common base of the command interfaces for one entity type.
	/// </summary>
	public interface ICommandsBase<T>
	{
	}
}
