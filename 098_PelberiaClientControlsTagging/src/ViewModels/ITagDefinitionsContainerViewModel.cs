/*
 * Contract for a change-notifying view model exposing tag definitions, a command to remove one,
 * and a way to append a tag.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

public interface ITagDefinitionsContainerViewModel : INotifyPropertyChanged
{
    IEnumerable<TagDefinitionViewModel> TagDefinitions { get; }

    ICommand RemoveTagCommand { get; }

    void AppendNewTag(TagDefinitionViewModel newDefinition);
}
