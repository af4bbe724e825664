/*
 * Publishes edits with practice session data and unpublishes them. It checks whether an edit can
 * be published, unpublished or is valid, reports the last publish date, refreshes, and streams
 * publish changes.
 */
using Pelberia.Data;

namespace Pelberia.Editor.ViewModel.Interfaces
{
	public interface ITeamSitePublishService
	{
		IObservable<PublishChange> PublishChanges { get; }

		Task Refresh();

		bool CanPublish(CustomerEditState edit);
		bool CanUnpublish(IEnumerable<CustomerEditState> edits);
		bool IsPublished(CustomerEditState edit);

		Task<bool> Publish(CustomerEditState edit, PublishPracticeSessionData practiceSessionData);
		/// <summary>
		/// Unpublishing shows a message by default.
		/// </summary>
		Task Unpublish(IEnumerable<CustomerEditState> edits, bool showMessage = true);

		DateTime? GetLastPublishedDate(CustomerEditState edit);
		Task<bool> IsValidForPublish(CustomerEditState editState);
	}
}
