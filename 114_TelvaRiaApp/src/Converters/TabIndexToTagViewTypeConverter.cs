/*
 * Maps tag views to tab indexes, with each AddViewType call taking the next index.
 */
using TelvaRia.Core.ViewModels.Tags;

namespace TelvaRia.App.Converters
{
    public class TabIndexToTagViewTypeConverter : TabIndexToEnumValueConverterBase<TagViewType>
    {
        public TabIndexToTagViewTypeConverter()
        {
            // Call order sets the indexes, from Iso at 0 through FastBreakAssists at 12. Moving or
            // inserting a call shifts the index of every later entry.
            AddViewType(TagViewType.Iso);
            AddViewType(TagViewType.PandRBallHandler);
            AddViewType(TagViewType.PostUp);
            AddViewType(TagViewType.SpotUp);
            AddViewType(TagViewType.OffScreen);
            AddViewType(TagViewType.Handoff);
            AddViewType(TagViewType.HammerScreen);
            AddViewType(TagViewType.Shakeup);
            AddViewType(TagViewType.Fouls);
            AddViewType(TagViewType.FastBreak);
            AddViewType(TagViewType.Adjustments);
            AddViewType(TagViewType.Assists);
            AddViewType(TagViewType.FastBreakAssists);
        }
    }
}
