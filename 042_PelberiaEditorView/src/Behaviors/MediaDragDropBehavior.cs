/*
 * Keeps presses on hyperlink text in media sync rows from starting a drag.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Editor.ViewModel.DragDrop;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Behaviors
{
    public class MediaDragDropBehavior : GridViewDragDropBehavior<AssetMediaSyncViewModel>
    {
        protected override void OnMouseLeftButtonDown(object? sender, PointerPressedEventArgs e)
        {
            if (!(e.Source is Visual source))
            {
                return;
            }

            //if the click is occuring in a link don't let drag behavior through
            var dataGridCell = source.FindAncestorOfType<TextBlock>();
            if (dataGridCell != null && dataGridCell.Classes.Contains("HyperLink"))
            {
                return;
            }
            base.OnMouseLeftButtonDown(sender, e);
        }
    }
}
