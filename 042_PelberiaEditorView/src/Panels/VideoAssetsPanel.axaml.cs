/*
 * Avalonia view for the video assets panel: it loads its markup, attaches two drag-and-drop
 * behaviors to its folder tree outside the designer, and gives the base panel its video grid
 * through GetGridView.
 */
namespace Pelberia.Editor.View.Panels
{
    using global::Avalonia.Controls;
    using global::Avalonia.Interactivity;

    using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
    using Pelberia.Editor.Model;
    using Pelberia.Editor.Model.Events;
    using Pelberia.Editor.View.Behaviors;
    using Pelberia.Editor.ViewModel.Panels;
    using Pelberia.Editor.ViewModel.Panels.Folders;
    using Pelberia.Themes.Avalonia.Controls;

    public partial class VideoAssetsPanel : PanelBase<VideoAssetsPanelViewModel, AssetViewModel>
    {
        public VideoAssetsPanel()
        {
            this.InitializeComponent();

            // Design-time previews stop once the markup is loaded, so no drag-and-drop behaviors
            // are attached there.
            if (Design.IsDesignMode)
            {
                return;
            }

            var folders = this.Folders;
            // Each behavior is keyed by the type of dragged data: this one handles folder
            // selections, the next handles asset media sync selections.
            folders.AddDragDropBehavior<TreeView, ItemsSelectionData<FolderViewModel>>(new EditsFolderDragDropBehavior());
            folders.AddDragDropBehavior<TreeView, ItemsSelectionData<AssetMediaSyncViewModel>>(new VideoAssetsFolderDropBehavior());
        }

        /// <summary>
        /// Each access looks the control up by name, so the name must match the markup.
        /// </summary>
        private FoldersPanel Folders => this.FindControl<FoldersPanel>("Folders");

        private GridView VideoGrid => this.FindControl<GridView>("VideoGrid");

        protected override GridView GetGridView()
        {
            return this.VideoGrid;
        }
    }
}
