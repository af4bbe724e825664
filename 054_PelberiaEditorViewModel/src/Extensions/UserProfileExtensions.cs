using Pelberia.Data;
using System;

namespace Pelberia.Editor.ViewModel.Extensions
{
    /// <summary>
    /// Common operations with <see cref="IUserProfile"/>.
    /// </summary>
    public static class UserProfileExtensions
    {
        /// <summary>
        /// Check if the user is a system user that owns all tagging templates created by Team.
        /// </summary>
        public static bool IsSystemUserForTaggingTemplates(this IUserProfile userProfile)
        {
            // A null profile gives false. The user name is matched ignoring case.
            return userProfile != null 
                && string.Equals(userProfile.UserName, 
                    "templates.owner@mail.example", 
                    StringComparison.OrdinalIgnoreCase);
        }
    }
}
