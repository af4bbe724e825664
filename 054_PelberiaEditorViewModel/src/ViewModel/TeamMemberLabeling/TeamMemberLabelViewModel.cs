/*
 * Wraps a label model for display: Id and Model stay fixed, while Name is copied from the model
 * once and then changes independently with notifications.
 */
using ReactiveUI.SourceGenerators;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Model;

namespace Pelberia.Editor.ViewModel.ViewModel.TeamMemberLabeling;

public partial class TeamMemberLabelViewModel : ReactiveViewModel
{
    public string Id { get; }
    public LabelModel Model { get; }
    
    [Reactive]
    public partial string Name { get; set; }

    public TeamMemberLabelViewModel(LabelModel labelModel)
    {
        Model = labelModel;
        Id = labelModel.Id;
        Name = labelModel.Name;
    }
}
