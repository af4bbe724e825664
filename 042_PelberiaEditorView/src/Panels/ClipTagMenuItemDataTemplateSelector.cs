/*
 * Chooses the Avalonia template for each add-tag context menu item. Items whose hierarchy is the
 * play-call key and whose display text is null get the empty play-call template; all others get
 * the tag template. Match accepts only that view-model type, so the cast in Build holds when Match
 * is checked first.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml.Templates;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Panels
{
    /// <summary>
    /// Juggles the templates that define how to display PlayCall context menu items in the tag panel context menu 
    /// </summary>
    public class ClipTagMenuItemDataTemplateSelector : IDataTemplate
    {
        public DataTemplate TagDataTemplate { get; set; }
        public DataTemplate EmptyPlayCallDataTemplate { get; set; }

        public Control Build(object data)
        {
            AddClipTagContextMenuItemViewModel clipTagHierarchyViewModel = (AddClipTagContextMenuItemViewModel)data;
            if (clipTagHierarchyViewModel.TagHierarchy.Name == TaggingCanvasHierarchyUpdater.PlayCallKey && clipTagHierarchyViewModel.DisplayText == null)
            {
                // If no empty play-call template is set, this returns null and no control is
                // built.
                return EmptyPlayCallDataTemplate?.Build(data);
            }
            else
            {
                return TagDataTemplate.Build(data);
            }
        }

        public bool Match(object data) => data is AddClipTagContextMenuItemViewModel;
    }
}
