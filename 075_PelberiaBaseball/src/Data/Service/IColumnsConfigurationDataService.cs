/*
 * Manages saved column settings: loading an owner's saved columns, reading or writing one column
 * by context, and clearing them.
 */
using System.Threading.Tasks;

using Pelberia.Baseball.Model.Configurations;

namespace Pelberia.Baseball.Data.Service;

public interface IColumnsConfigurationDataService
{
    void Clear();

    Task LoadSavedColumns(string ownerId);

    Task<SavedColumn> GetColumn(SavedColumnContext context);

    Task SetColumns(SavedColumn column, SavedColumnContext context);
}
