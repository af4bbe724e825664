/*
 * Picks a data template for each TagDefinitionViewModel: items whose category differs from the
 * dummy hierarchy's get HierarchyTagDataTemplate, all others TagDataTemplate; Match accepts only
 * TagDefinitionViewModel instances.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml.Templates;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;

namespace Pelberia.Client.Controls.Tagging.Editors;

internal class TagDataTemplateSelector: IDataTemplate
{
    public DataTemplate TagDataTemplate { get; set; }
    public DataTemplate HierarchyTagDataTemplate { get; set; }

    public Control Build(object data)
    {
        var tagDefinitionViewModel = (TagDefinitionViewModel)data;
        // Categories are compared by Name rather than by reference, so a null category or one
        // named like the dummy gets the plain template.
        if (tagDefinitionViewModel.Category is not null && tagDefinitionViewModel.Category.Name != TagHierarchy.Dummy.Name)
            return HierarchyTagDataTemplate?.Build(data);
        else
            return TagDataTemplate.Build(data);
    }

    public bool Match(object data)
    {
        return data is TagDefinitionViewModel;
    }
}
