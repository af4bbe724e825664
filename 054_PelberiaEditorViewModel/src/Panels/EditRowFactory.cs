using Pelberia.Client;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Services.Media.Local;
using Pelberia.Editor.Model.Services.Interfaces;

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
    /// <summary>
    /// A row of an edits list: a timeline row (which also reads the user's scope) or a custom edit row.
    /// </summary>
    public T Create<T>(CustomerEditState edit, IScopeAccessProvider userScope) where T : EditRowBaseViewModel =>
        (T)(EditRowBaseViewModel)(typeof(T) == typeof(SourceEditRowViewModel)
            ? new SourceEditRowViewModel(edit, userContext, userScope, editLevelSyncService, editAvailableOfflineService, schedulerProvider)
            : new CustomerEditRowViewModel(edit, userContext, editLevelSyncService, editAvailableOfflineService, schedulerProvider));

    /// <summary>A row of the deleted edits list.</summary>
    public DeletedEditRowViewModel CreateDeleted(CustomerEditState edit) =>
        new(edit, userContext, editLevelSyncService, editAvailableOfflineService, schedulerProvider);
}
