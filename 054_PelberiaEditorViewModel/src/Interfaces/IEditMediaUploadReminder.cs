/*
 * Reminds the user about an edit's media and uploads it at three moments: closing, publishing and
 * sharing a URL. ShouldRemindWhenClosing tells whether a reminder applies on close; the publishing
 * variant returns a nullable bool.
 */
using Pelberia.Data;
using Pelberia.Editor.ViewModel.Model;

namespace Pelberia.Editor.ViewModel.Interfaces
{
	public interface IEditMediaUploadReminder
	{
        bool ShouldRemindWhenClosing(CustomerEditState edit);

        Task RemindAndUploadWhenClosing(CustomerEditState edit);

        Task<bool?> RemindAndUploadWhenPublishing(CustomerEditState editState);

        Task RemindAndUploadWhenSharingUrl(CustomerEditState edit, string title);
    }
}
