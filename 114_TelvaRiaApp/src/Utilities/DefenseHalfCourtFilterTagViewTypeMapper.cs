/*
 * Hands a type-to-TagViewType mapping set unchanged to the FilterTagViewTypeMapper base and adds
 * no logic, so it can be resolved through IDefenseHalfCourtFilterTagViewTypeMapper.
 */
namespace TelvaRia.App.Utilities
{
    using System;
    using System.Collections.Generic;
    using TelvaRia.Core.Services;
    using TelvaRia.Core.ViewModels.Tags;

    public class DefenseHalfCourtFilterTagViewTypeMapper : FilterTagViewTypeMapper, IDefenseHalfCourtFilterTagViewTypeMapper
    {
        public DefenseHalfCourtFilterTagViewTypeMapper(IDictionary<Type, TagViewType> mappingSet)
            : base(mappingSet)
        {
        }
    }
}
