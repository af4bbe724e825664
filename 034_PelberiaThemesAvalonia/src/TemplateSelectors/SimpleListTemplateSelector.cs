using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Metadata;

namespace Pelberia.Themes.Avalonia.TemplateSelectors;

public class SimpleListTemplateSelector : ITemplate<object?, Control?>, IDataTemplate
{
    [Content]
    public IList<IDataTemplate> Templates { get; } = new List<IDataTemplate>();

    public Control? Build(object? param)
    {
        // First template that matches wins, so order in Templates sets priority; null data or no
        // match falls back to an empty DataTemplate.
        var template = Templates.FirstOrDefault(t => param != null && t.Match(param)) ?? new DataTemplate();
        return template.Build(param);
    }

    public bool Match(object? data)
    {
        // Claims every item so this selector always handles the build itself.
        return true;
    }
}
