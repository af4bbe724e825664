using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Pelberia.Client.Controls.Avalonia;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.View.Behaviors;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel.Dialogs.Info;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Panels
{
    /// <summary>
    /// This is the xaml paired class of the FoldersPanel control. 
    /// </summary>
    public partial class FoldersPanel : UserControl
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);
        private SelectOnReleaseTreeView TreeViewFolders => this.FindControl<SelectOnReleaseTreeView>("TreeViewFolders")!;

        public FoldersPanel()
        {
            // Must run before anything touches TreeViewFolders.
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets whether the view part of the SideBar is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get { return GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the view part of the SideBar needs user attention.
        /// </summary>
        public bool IsAttention
        {
            get { return GetValue(IsAttentionProperty); }
            set { SetValue(IsAttentionProperty, value); }
        }

        /// <summary>
        /// Attaches the behavior to the folders tree. TreeViewFolders is only assigned by
        /// InitializeComponent, so call this after construction.
        /// </summary>
        public void AddDragDropBehavior<TContainer, TData>(DragDropBehaviorBase<TContainer, TData> behavior)
            where TData : DragData
            where TContainer : TreeView
        {
            TreeViewFolders.AddBehavior(behavior);
        }

        /// <summary>
        /// Defaults to true, so the panel starts expanded until a caller sets it otherwise. The
        /// XAML binds the Expander's IsExpanded to this property.
        /// </summary>
        public static readonly StyledProperty<bool> IsExpandedProperty =
          AvaloniaProperty.Register<FoldersPanel, bool>(nameof(IsExpanded), true);

        /// <summary>
        /// Toggles the Expander's Attention style class. It is not inherited, so child elements
        /// never pick it up.
        /// </summary>
        public static readonly StyledProperty<bool> IsAttentionProperty =
            AvaloniaProperty.Register<FoldersPanel, bool>(nameof(IsAttention), inherits: false);
    }
}
