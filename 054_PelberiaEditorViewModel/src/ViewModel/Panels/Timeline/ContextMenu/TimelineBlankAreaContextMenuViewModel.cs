/*
 * Builds the context menu shown when the user right-clicks an empty part of the timeline. The menu
 * has one item, which unhides every row the user has hidden. Running it through the menu item or
 * through UnhideRowsCommand takes the same path: the rows are unhidden, then CloseRequested is
 * raised.
 */
using System;
using System.Linq;
using System.Windows.Input;
using ReactiveUI;
using Serilog;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Resources;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.ContextMenu
{
    public class TimelineBlankAreaContextMenuViewModel : IContextMenuViewModelWithCloseRequest
    {
        private readonly TimelineViewModel _timeline;
        public event Action CloseRequested;        

        public ICommand UnhideRowsCommand { get; }        

        public TimelineBlankAreaContextMenuViewModel(TimelineViewModel timeline)
        {
            _timeline = timeline;
            // The label is fixed when the menu is built: more than one hidden row id gives "Unhide
            // rows", and zero or one gives "Unhide row".
            var unhide = new ContextMenuItemViewModel(_timeline.GetHiddenRowIds().Count() > 1 ? "Unhide rows" : "Unhide row", 
                ReactiveCommand.Create(DoUnhideRows));

            Items = new[]
                {  unhide };

            UnhideRowsCommand = ReactiveCommand.Create(DoUnhideRows);
        }

        private void DoUnhideRows()
        {
            _timeline.UnhideRows(_timeline.Rows.Where(r => r.IsHiddenByUser), true);
            CloseRequested?.Invoke();
        }
                


        public System.Collections.Generic.IEnumerable<ContextMenuItemViewModel> Items { get; }
    }
}
