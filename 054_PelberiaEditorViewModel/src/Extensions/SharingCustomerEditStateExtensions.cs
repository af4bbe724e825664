using Pelberia.Data;

namespace Pelberia.Editor.ViewModel.Extensions
{
    /// <summary>
    /// Ownership and sharing of an edit as seen by one user.
    /// </summary>
    public static class SharingCustomerEditStateExtensions
    {
        public static bool IsOwnedBy(this CustomerEditState edit, string userId) =>
            edit.Data?.User?.Id == userId;

        public static bool IsOwnedByOrSharedAsReadWriteFor(this CustomerEditState edit, string userId) =>
            edit.IsOwnedBy(userId) || (edit.Data?.SharedWithUsersReadWrite?.Contains(userId) ?? false);

        /// <summary>
        /// The owner sees how the edit is shared with others (read-write before read-only); any other
        /// user sees how it is shared with him.
        /// </summary>
        public static ShareStatus GetShareStatusFor(this CustomerEditState edit, string userId)
        {
            var readWrite = edit.Data?.SharedWithUsersReadWrite;
            var readOnly = edit.Data?.SharedWithUsersReadOnly;
            if (edit.IsOwnedBy(userId))
            {
                return readWrite?.Count > 0 ? ShareStatus.SharingReadWrite
                    : readOnly?.Count > 0 ? ShareStatus.SharingReadOnly
                    : ShareStatus.None;
            }

            return readWrite?.Contains(userId) == true ? ShareStatus.SharedReadWrite
                : readOnly?.Contains(userId) == true ? ShareStatus.SharedReadOnly
                : ShareStatus.None;
        }
    }
}
