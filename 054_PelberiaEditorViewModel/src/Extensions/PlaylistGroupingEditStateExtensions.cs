/*
 * Reads and persists an edit's playlist grouping flag, writing through the data aggregator only
 * when the value changes.
 */
using System.Threading.Tasks;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Editor.Infrastructure.Extensions;

namespace Pelberia.Editor.ViewModel.Extensions
{
    public static class PlaylistGroupingEditStateExtensions
    {
        public static bool GetIsPlaylistGroupingEnabled(this CustomerEditState edit)
        {
            return edit.Data.GetIsPlaylistGroupingEnabled();
        }

        public static async Task SetIsPlaylistGroupingEnabled(this CustomerEditState edit, bool isPlaylistGroupingEnabled, IDataAggregator dataAggregator)
        {
            // Unchanged values return without calling Update.
            if (edit.GetIsPlaylistGroupingEnabled() == isPlaylistGroupingEnabled)
            {
                return;
            }

            // The flag is set on the in-memory data before Update so the stored edit includes it.
            edit.Data.SetIsPlaylistGroupingEnabled(isPlaylistGroupingEnabled);
            await dataAggregator.Edits.Update(edit);
        }
    }
}
