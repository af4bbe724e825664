/*
 * Returns the nested play-type groups for one play type, the shape that
 * IPlayTypeFilter.PopulateFilter takes.
 */
namespace TelvaRia.Model.Services;

using System.Collections.Generic;
using TelvaRia.Model.DataFilters.PlayTypes;

public interface IPlayTypeValuesDataProvider
{
    IReadOnlyCollection<IReadOnlyCollection<DisplayFiltrationPlayType>> GetPlayTypesGroups(FiltrationPlayType playType);
}
