using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Model.DataFilters;

namespace TelvaRia.Core.Services;

/// <summary>
/// Represents an interface for mapping the filters to their proper tag view type.
/// </summary>
public interface IFilterTagViewTypeMapper
{
    /// <summary>
    /// Maps by filter type only, so no filter instance is needed.
    /// </summary>
    TagViewType GetTagViewType<TFilterModel>() where TFilterModel : IDataFilter;
}

/// <summary>The mapper of the play type tag views.</summary>
public interface IPlayTypesFilterTagViewTypeMapper : IFilterTagViewTypeMapper
{
}

/// <summary>The mapper of the defense half court tag views.</summary>
public interface IDefenseHalfCourtFilterTagViewTypeMapper : IFilterTagViewTypeMapper
{
}
