/*
 * Decides whether an app state appears in a filtered list. The legacy/new option is checked first;
 * then a blank query matches everything; otherwise the lowercased query is tried as a prefix
 * against the name, then each label, then the creator, stopping at the first match.
 */
using System;
using System.Linq;

using TelvaRia.Core.ViewModels.AppState;
using Pelberia.Common;

namespace TelvaRia.Core.Services.AppState
{
    public class AppStateInfoFilteringService : IAppStateInfoFilteringService
    {
        public bool FilteringPredicate(IAppStateInfoViewModel appState, string query, AppStatesFilterOptions filteringOption = AppStatesFilterOptions.All)
        {
            // The option check runs before the query test, so a blank query still hides states of
            // the wrong kind.
            if (!HasFilteringOptionMatch(appState, filteringOption))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(query))
            {
                return true;
            }

            // Lowered once here; HasTextMatch lowers each candidate too, making the comparison
            // case-insensitive under the current culture.
            var lowercaseQuery = query.ToLower();

            if (HasNameMatch(appState, lowercaseQuery))
            {
                return true;
            }

            if (HasLabelMatch(appState, lowercaseQuery))
            {
                return true;
            }

            return HasCreatedByMatch(appState, lowercaseQuery);
        }

        private bool HasFilteringOptionMatch(IAppStateInfoViewModel appState, AppStatesFilterOptions filteringOption)
        {
            switch (filteringOption)
            {
                case AppStatesFilterOptions.All:
                    return true;
                case AppStatesFilterOptions.New:
                    return !appState.Model.IsLegacy;
                case AppStatesFilterOptions.Legacy:
                    return appState.Model.IsLegacy;
                // An unrecognised option value excludes every state.
                default:
                    return false;
            }
        }

        private bool HasNameMatch(IAppStateInfoViewModel appState, string query)
        {
            return HasTextMatch(appState.Name, query);
        }

        private bool HasLabelMatch(IAppStateInfoViewModel appState, string query)
        {
            var labels = appState.Labels;

            // States with no label list simply have no label match.
            if (labels == null)
            {
                return false;
            }

            return labels.Any(label => HasTextMatch(label, query));
        }

        private bool HasCreatedByMatch(IAppStateInfoViewModel appState, string query)
        {
            return HasTextMatch(appState.Model.CreatedBy, query);
        }

        private bool HasTextMatch(string text, string query)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            // Prefix match only: query "gam" matches "Game plan" but not "Big game". Blank text
            // never matches.
            return text.ToLower().StartsWith(query);
        }
    }
}
