/*
 * Create, update and delete commands for assets, with deletion by id alone.
 */
using LanvaLix.Assets;

namespace Pelberia.Data.Commands;

using Asset = LanvaLix.Assets.Asset;

public interface IDataAssetsCommands
{
	Task Create(Asset asset);
	Task Update(Asset asset);
	Task Delete(string id);
}
