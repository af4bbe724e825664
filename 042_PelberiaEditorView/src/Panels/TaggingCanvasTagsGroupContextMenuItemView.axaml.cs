/*
 * Loads this menu item control's XAML layout when it is constructed, and defines a template
 * selector for tag menu items. The selector picks a separate template for a play-call tag with no
 * editable sub-tag, and uses the tag template for every other tag.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Xaml.Interactivity;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Panels
{
    public partial class TaggingCanvasTagsGroupContextMenuItemView : UserControl, IViewOfMenuItemWithCustomView
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public TaggingCanvasTagsGroupContextMenuItemView()
        {
            this.InitializeComponent();
        }
    }

    class TagMenuItemDataTemplateSelector : IDataTemplate
    {
        public DataTemplate TagDataTemplate { get; set; }
        public DataTemplate EmptyPlayCallDataTemplate { get; set; }

        
        public Control Build(object data)
        {
            // The cast throws for any other data type, and Match accepts only this view model
            // type.
            var model = ((TaggingCanvasTagMenuItemViewModel)data).TagDefinition;
            if (model.Category.Model.Name == TaggingCanvasHierarchyUpdater.PlayCallKey && model.EditableSubTag == null)
            {
                // If EmptyPlayCallDataTemplate is unset, this returns null instead of falling back
                // to the tag template.
                return EmptyPlayCallDataTemplate?.Build(data);
            }
            return TagDataTemplate.Build(data);
        }

        public bool Match(object data)
        {
            return data is TaggingCanvasTagMenuItemViewModel;
        }
    }
}
