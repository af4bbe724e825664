/*
 * Maps tag group views to tab indexes in the order of the AddViewType calls: PlayType gets 0 and
 * PlayResult gets 1.
 */
using TelvaRia.Core.ViewModels.Tags;

namespace TelvaRia.App.Converters
{
    public class TabIndexToTagGroupViewTypeConverter : TabIndexToEnumValueConverterBase<TagGroupViewType>
    {
        public TabIndexToTagGroupViewTypeConverter()
        {
            AddViewType(TagGroupViewType.PlayType);
            AddViewType(TagGroupViewType.PlayResult);
        }
    }
}
