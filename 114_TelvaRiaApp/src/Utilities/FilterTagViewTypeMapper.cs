/*
 * Maps a filter model type to the TagViewType used to display its tags, using a dictionary
 * supplied at construction and kept by reference. PlayTypesFilterTagViewTypeMapper adds only its
 * interface to that lookup.
 */
using System;
using System.Collections.Generic;
using TelvaRia.Core.Services;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Model.DataFilters;

namespace TelvaRia.App.Utilities
{
    public abstract class FilterTagViewTypeMapper : IFilterTagViewTypeMapper
    {
        private readonly IDictionary<Type, TagViewType> _mappingSet;

        protected FilterTagViewTypeMapper(IDictionary<Type, TagViewType> mappingSet)
        {
            _mappingSet = mappingSet;
        }

        /// <summary>
        /// Matches the exact type argument only, so a subtype of a mapped filter is not found.
        /// Unmapped types yield TagViewType.None rather than an exception.
        /// </summary>
        public TagViewType GetTagViewType<TFilterModel>() where TFilterModel : IDataFilter
        {
            var filterType = typeof(TFilterModel);

            if (!_mappingSet.ContainsKey(filterType))
            {
                return TagViewType.None;
            }

            return _mappingSet[filterType];
        }
    }


    public class PlayTypesFilterTagViewTypeMapper : FilterTagViewTypeMapper,
        IPlayTypesFilterTagViewTypeMapper, IFilterTagViewTypeMapper
    {
        public PlayTypesFilterTagViewTypeMapper(IDictionary<Type, TagViewType> mappingSet)
            : base(mappingSet)
        {
        }
    }
}
