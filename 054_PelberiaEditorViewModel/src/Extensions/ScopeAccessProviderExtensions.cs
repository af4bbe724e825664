/*
 * Derives user-facing choices from the access scope: which edit-with-selection action applies and
 * which subscription display name to show.
 */
using Pelberia.Editor.Model.Enums;
using Pelberia.Editor.Model.Services.Interfaces;

namespace Pelberia.Editor.ViewModel.Extensions
{
    public static class ScopeAccessProviderExtensions
    {
        public static CreateEditWithSelectionAction TryGetStoredSelectionAction(
            this IScopeAccessProvider scopeAccessProvider, CreateEditWithSelectionAction lastStoredAction)
        {
            // Users who cannot manage source edits always get a custom edit, whatever action was stored.
            return scopeAccessProvider.ManageSourceEdits
                ? lastStoredAction
                : CreateEditWithSelectionAction.CreateCustomEdit;
        }

        public static string GetSubscriptionName(this IScopeAccessProvider scopeAccessProvider)
        {
            // Max, MaxTrial and MaxPlus share the Max name; every other level falls to the base
            // name.
            return scopeAccessProvider.Subscription switch
            {
                SubscriptionLevel.Max or SubscriptionLevel.MaxTrial or SubscriptionLevel.MaxPlus => "Synergy Editor Max",
                _ => "Synergy Editor"
            };
        }
    }
}
