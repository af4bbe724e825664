/*
 * Asynchronous command that stores one ApplicationDataEntity.
 */
using Pelberia.Data.Entities;

namespace Pelberia.Data.Commands;

public interface IDataApplicationStorageCommands
{
	Task SetApplicationData(ApplicationDataEntity entity);
}
