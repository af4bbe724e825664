/*
 * Lists the current user's team members with whom an edit is shared, read-only or read-write, as
 * view models sorted by full name.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Data;
using Pelberia.Editor.ViewModel.Panels.Messaging;

namespace Pelberia.Editor.ViewModel.Extensions
{
    public static class MessagingCustomerEditStateExtensions
    {
        public static IEnumerable<UserRefViewModel> GetSharedWithTeamMembersForEdit(
            this CustomerEditState customerEditState, IUserContext userContext)
        {
            // The set merges both lists, treating a null list as empty and dropping ids shared
            // both ways.
            HashSet<string> allUserIds =
                [..customerEditState.Data.SharedWithUsersReadOnly ?? [],
                ..customerEditState.Data.SharedWithUsersReadWrite ?? []];

            return userContext.Current.TeamMembers
                .Where(x => allUserIds.Contains(x.Id))
                .OrderBy(x => x.ToUserFullName())
                .Select(x => new UserRefViewModel(x));
        }
    }
}
