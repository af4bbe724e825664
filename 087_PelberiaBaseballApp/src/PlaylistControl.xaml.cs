using Avalonia.Markup.Xaml;
using System;

using Avalonia;
using Avalonia.Controls;
using Avalonia.VisualTree;

using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Controls;
using Pelberia.Controls.Behaviors;

namespace Pelberia.Baseball.App
{
    public partial class PlaylistControl : UserControl
    {
        private Pelberia.Controls.DataGrid playList;

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            playList = this.FindControl<Pelberia.Controls.DataGrid>("playList");
        }

        private readonly RestoreSelectedIndexBehavior<MultiAngleVideoViewModel> _restoreSelectedIndexBehavior;

        private bool _isScrollToSelectedItemPending;

        public PlaylistControl()
        {
            InitializeComponent();

            playList.FixScrollToSelectedItemWhenItemsWithNonUniformHeight();
            playList.SelectionChanged += PlayList_SelectionChanged;
            // playList is part of this control, so these handlers share its lifetime and are never
            // removed.
            playList.Items.CollectionChanged += PlayList_ItemsChanged;
            _restoreSelectedIndexBehavior = new RestoreSelectedIndexBehavior<MultiAngleVideoViewModel>(playList, nameof(MultiAngleVideoViewModel.SelectedVideoIndex), vm => vm.SelectedVideoIndex);
        }

        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            _restoreSelectedIndexBehavior.Attach(playList);

            // After the parent has finished rendering the children, make sure the currently selected item is in view.
            this.InvokeAfterLayoutUpdated(() => playList.ScrollIntoView(playList.SelectedItem));
        }

        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromVisualTree(e);

            _restoreSelectedIndexBehavior.Detach();

            // A detached control gets no useful layout passes. On reattach, OnAttachedToVisualTree
            // scrolls to the selection anyway, and a later hidden selection change arms the
            // handler again.
            CancelPendingScrollToSelectedItem();
        }

        private void PlayList_ItemsChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!playList.IsEffectivelyVisible)
            {
                // If the viewer is not visible (e.g. detached from visual tree) and the items change,
                // then reset the scroll position. Otherwise, we get weird layout jumping around this
                // control when the viewer is later reattached to the visual tree (e.g. attaching back
                // to an expander that just had it's IsExpanded set back to true).
                playList.Scroll?.Offset = default;
            }
        }

        /// <summary>
        /// When a selection change occurs and the control is not visible (e.g. detached from visual tree) and
        /// no scroll is pending yet, this method prepares the selected item to be brought into view once the
        /// control becomes visible again (e.g. attaching back to an expander that just had it's IsExpanded set back to true).
        /// </summary>
        private void PlayList_SelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            // Skip when a scroll is already armed, when the grid is visible
            // (AutoScrollToSelectedItem handles it then), or when nothing is selected (index -1).
            if (_isScrollToSelectedItemPending || playList.IsEffectivelyVisible || playList.SelectedIndex < 0)
            {
                return;
            }

            // The flag keeps the handler from being added twice, since each -= removes only one
            // subscription.
            _isScrollToSelectedItemPending = true;
            playList.LayoutUpdated += PlayList_LayoutUpdated;
        }

        /// <summary>
        /// On the first layout pass after the control has become visible again, stop listening and
        /// bring the selected item into view: the first item resets the scroll offset, any other
        /// item is scrolled into view.
        /// </summary>
        private void PlayList_LayoutUpdated(object? sender, EventArgs e)
        {
            if (!playList.IsEffectivelyVisible)
            {
                return; // Still not visible; wait for a later layout pass.
            }

            // Unsubscribe first so this runs once; ScrollIntoView itself triggers further layout
            // passes.
            CancelPendingScrollToSelectedItem();
            if (playList.SelectedIndex == 0)
            {
                playList.Scroll?.Offset = default;
                return;
            }

            // A negative index means the selection was cleared while hidden, so nothing is
            // scrolled.
            if (playList.SelectedIndex > 0)
            {
                playList.ScrollIntoView(playList.SelectedIndex);
            }
        }

        private void CancelPendingScrollToSelectedItem()
        {
            _isScrollToSelectedItemPending = false;
            playList.LayoutUpdated -= PlayList_LayoutUpdated;
        }
    }
}
