/*
 * Builds predicates over CustomerClipRowBaseViewModel rows. One matches free text against the
 * converted values of the playlist columns, and the other combines all active column filters. Both
 * let group rows pass. No filtering is signalled by a pass-all delegate for text and by null for
 * column filters.
 */
using Pelberia.Client;
using Pelberia.Controls;
using Pelberia.Controls.ViewModels;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Services.Sports;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Enums;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.ViewModel.Services.SearchPanelFilters
{
    internal static class SequencerSearchFilterSupport
    {
        public static Func<CustomerClipRowBaseViewModel, bool> CreateSearchTextFilter(
            string? filterText,
            IEnumerable<BasePlaylistViewColumn>? playlistColumns,
            IDependencyInjectionContainer container)
        {
            // Empty text or a null column list yields a delegate that accepts every row.
            if (string.IsNullOrEmpty(filterText))
                return _ => true;

            var columns = playlistColumns;
            if (columns == null)
                return _ => true;

            return clip =>
            {
                if (clip.IsGroup)
                    return true;
                // Rows that do not implement IPlaylistViewColumnContent are rejected when there is
                // text to match; only non-empty string column values are checked, with
                // AnyWordStartsWith.
                return clip is IPlaylistViewColumnContent content
                    && columns.Select(x => PlaylistViewColumnHelper.GetConvertedValue(x, content, true, container))
                        .OfType<string>()
                        .Where(s => !string.IsNullOrEmpty(s))
                        .Any(s => s.AnyWordStartsWith(filterText));
            };
        }

        /// <summary>
        /// Combines all active column filters; group rows always pass.
        /// </summary>
        public static Func<CustomerClipRowBaseViewModel, bool>? GetColumnFilterIncludingRowGroups(
            FilterViewModelCollection filters)
        {
            // The active predicates are copied into an array once, so filters changed after this
            // call do not affect the returned delegate.
            var allFilters = filters
                .Where(x => x?.Filter != null)
                .Select(x => x.Filter!)
                .ToArray();

            // Returns null rather than a pass-all delegate when no filter is active.
            if (allFilters.Length == 0)
                return null;

            // All stops at the first predicate that rejects the row.
            return clip => clip.IsGroup || allFilters.All(filter => filter.Invoke(clip));
        }
    }
}
