/*
 * Lets one customer edit go through the batch Update by wrapping it in a one-element collection.
 */
using System.Threading.Tasks;
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;

namespace Pelberia.Data.Commands;

public static class IDataEditsCommandsExtensions
{
	public static Task Update(this IDataEditsCommands commands, CustomerEditState edit)
	{
		return commands.Update([edit]);
	}
}
