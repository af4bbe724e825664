using Pelberia.Client;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Services.Media.Local;

namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
/// Makes edit rows over the services every edit row shares (user, sync state, offline state).
/// </summary>
public class EditRowFactory(
    IUserContext userContext,
    IEditLevelSyncService editLevelSyncService,
    IEditAvailableOfflineService editAvailableOfflineService,
    ISchedulerProvider schedulerProvider)
{
    /// <summary>A row of the deleted edits list.</summary>
    public DeletedEditRowViewModel CreateDeleted(CustomerEditState edit) =>
        new(edit, userContext, editLevelSyncService, editAvailableOfflineService, schedulerProvider);
}
