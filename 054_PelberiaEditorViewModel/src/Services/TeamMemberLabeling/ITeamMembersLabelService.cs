/*
 * Manages team member labels: a LabelModel cache keyed by string, an observable that publishes
 * string arrays on updates, and async loading, adding, renaming and deleting of labels. Assigning
 * and unassigning take arrays of user ids, and DeleteLabel returns a bool result.
 */
using DynamicData;
using Pelberia.Editor.ViewModel.Model;

namespace Pelberia.Editor.ViewModel.Services.TeamMemberLabeling;

public interface ITeamMembersLabelService
{
    IObservableCache<LabelModel, string> Labels { get; }

    IObservable<string[]> TeamMemberLabelUpdated { get; }

    Task LoadTeamMemberLabels();

    Task<LabelModel> AddLabel(string name);

    Task RenameLabel(LabelModel label, string newName);

    Task<bool> DeleteLabel(LabelModel label);

    IEnumerable<LabelModel> GetLabels(string userId);

    Task AssignLabel(LabelModel label, string[] userIds);

    Task UnassignLabel(LabelModel label, string[] userIds);
}
