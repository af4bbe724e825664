/*
 * Builds the tagging templates panel, a view over TaggingTemplateRowViewModel rows of a
 * TaggingTemplatesPanelViewModel, by calling the two-argument InitializeComponent with null and
 * the panel itself.
 */
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Pelberia.Editor.View.Behaviors;
using Pelberia.Editor.View.ValueConverters;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using Pelberia.Themes.Avalonia.Behaviors.Validation;
using Pelberia.Themes.Avalonia.Controls;
using Pelberia.Themes.Avalonia.ValueConverters;

namespace Pelberia.Editor.View.Panels;

public partial class TaggingTemplatesPanel : PanelBase<TaggingTemplatesPanelViewModel,  TaggingTemplateRowViewModel>
{
    public TaggingTemplatesPanel()
    {
        InitializeComponent(null, this);
    }
}
