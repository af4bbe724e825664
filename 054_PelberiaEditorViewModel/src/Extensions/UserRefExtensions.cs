using Pelberia.Data;
using LanvaLix;
using LanvaLix.Security;
using System.Linq;

namespace Pelberia.Editor.ViewModel.Extensions
{
    public static class UserRefExtensions
    {
        /// <summary>
        /// Gets "{First} {Last}" of the user.
        /// </summary>
        /// <returns>
        /// "First Last" or an empty string when the user is null
        /// </returns>
        public static string ToUserFullName(this UserRef user)
        {
            if (user == null)
            {
                return string.Empty;
            }

            // Trim drops the gap when one part is missing: First "Ann" with Last null gives "Ann",
            // and both missing gives "".
            return $"{user.First} {user.Last}".Trim();
        }

        /// <summary>
        /// user must not be null; only the Id is copied.
        /// </summary>
        public static OwnerRef ToOwnerRef(this UserRef user)
        {
            return new OwnerRef
            {
                Id = user.Id
            };
        }

        /// <summary>
        /// Gets the initials from user's name using First character from First and Last Name fields.
        /// </summary>
        /// <returns>Two capital letters. The first is the first character from the user's full first 
        /// name and then the first character from their last name (i.e. John Smith => JS).</returns>
        public static string ToInitials(this UserRef user, string defaultValue = "")
        {
            if (user == null)
            {
                return defaultValue;
            }

            // Null name parts add nothing. "john smith" gives "JS", and a null last name gives
            // "J".
            var f = user.First?.Length > 0 ? user.First[0].ToString() : string.Empty;
            var l = user.Last?.Length > 0 ? user.Last[0].ToString() : string.Empty;
            return $"{f}{l}".Trim().ToUpper();
        }

        /// <summary>
        ///  Gets the string "YOU" if the <paramref name="owner"/> is the current user <paramref name="userProfile"/>, gets the initials if <paramref name="userProfile"/>'s team members contain a user with same id as <paramref name="owner"/> has, otherwise gets null
        /// </summary>
        /// <returns>"YOU", the initials or null</returns>
        public static string ToInitialsOrYou(this OwnerRef owner, IUserProfile userProfile, string defaultValue ="??")
        {
            // current user
            if (owner.Id == userProfile.UserId)
            {
                return "YOU";
            }

            // team member
            var teamMember = userProfile.TeamMembers.FirstOrDefault(x => x.Id == owner.Id);
            // An owner not among the team members gives null, not defaultValue.
            if (teamMember == null)
            {
                return null;
            }

            return teamMember.ToInitials(defaultValue);
        }

        /// <summary>
        ///  Gets the string "YOU" if the <paramref name="owner"/> is the current user <paramref name="userProfile"/>, gets the user's name if <paramref name="userProfile"/>'s team members contain a user with same id as <paramref name="owner"/> has, otherwise gets the <paramref name="defaultValue"/>
        /// </summary>
        /// <returns>"YOU", the user's full name or <paramref name="defaultValue"/></returns> 
        public static string ToUserFullNameOrYou(this OwnerRef owner, IUserProfile userProfile, string defaultValue = "??")
        {
            // current user
            if (owner.Id == userProfile.UserId)
            {
                return "YOU";
            }

            // team member
            var teamMember = userProfile.TeamMembers.FirstOrDefault(x => x.Id == owner.Id);

            // defaultValue applies only when no member matches. A matched member with no names
            // gives "".
            return teamMember?.ToUserFullName() ?? defaultValue;
        }
    }
}
