/*
 * Contract for a tree node with an observable tag collection, id, names, editability and a parent
 * link.
 */
using System.Collections.ObjectModel;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

public interface ITagParentViewModel
{
    string Id { get; }

    string Name { get; }
    bool IsEditable { get; }

    string FullName { get; }

    ITagParentViewModel Parent { get; }

    ObservableCollection<TagDefinitionViewModel> Tags { get; }
}
