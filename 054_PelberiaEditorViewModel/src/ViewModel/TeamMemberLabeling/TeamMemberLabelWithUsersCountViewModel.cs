/*
 * Extends the label view model with the number of current team members in the label's folder
 * content and their full names, sorted and joined by newlines.
 */
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Model;
using LanvaLix;
using LanvaLix.Editor;
using LanvaLix.Security;

namespace Pelberia.Editor.ViewModel.ViewModel.TeamMemberLabeling;

public class TeamMemberLabelWithUsersCountViewModel : TeamMemberLabelViewModel
{
    public int UsersCount { get; }
    public string? UsersNames { get; }

    public TeamMemberLabelWithUsersCountViewModel(LabelModel labelModel, Dictionary<string, UserRef> usersDictionary) 
        : base(labelModel)
    {
        // Entries whose Id is not in the dictionary are dropped. Null content counts as empty,
        // giving UsersCount 0 and UsersNames null.
        var teamMembers = (((global::Pelberia.Data.EditorFolderState)labelModel.FolderState).Data.Content ?? [])
            .Where(x => usersDictionary.ContainsKey(x.Id))
            .ToList();
        UsersCount = teamMembers.Count;
        var namesOrder = teamMembers
            .Select(x => usersDictionary[x.Id].ToUserFullName())
            .OrderBy(x => x);
        UsersNames = teamMembers.Count > 0 ? namesOrder.ToJoinedString(Environment.NewLine) : null;
    }
}
