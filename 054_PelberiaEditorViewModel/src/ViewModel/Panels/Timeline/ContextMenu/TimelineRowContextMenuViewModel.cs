/*
 * Builds the context menu for one or more selected timeline rows. Which items appear depends on
 * whether the content can be edited, whether it is a TimelinePanelViewModel or a
 * SequencerPanelViewModel, and how many rows were passed in. The rows are copied into a list once,
 * in the constructor, and every action works on that copy. Each action closes the menu through
 * OnCloseRequested, which raises CloseRequested and disposes the instance's disposables. Some
 * actions do their work inside this class and raise events through the event manager. Others hand
 * off to the timeline's own commands or to the timeline content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Serilog;
using Pelberia.Client.Controls.Skia;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;
using LanvaLix.Editor;
using SkiaSharp;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.ContextMenu
{
    public class TimelineRowContextMenuViewModel : IContextMenuViewModelWithCloseRequest
    {        
        /// <summary>
        /// Fixed-size snapshot of the rows the menu was opened for. Later changes to the timeline's
        /// selection do not affect it.
        /// </summary>
        private readonly IList<RowViewModel> _selectedRows;
        private readonly TimelineContentViewModelWithClips<global::Pelberia.Client.Controls.Timeline.TimelineViewModel> _timelineContent;
        private readonly IEventManager _eventManager;
        public event Action CloseRequested;
        
        
        public List<ContextMenuItemViewModel> Items { get; }


        public IDelegateCommand HideRowsCommand { get; }
        public IDelegateCommand FlagSelectedRowsCommand { get; }
        public IDelegateCommand ExportRowsCommand { get; }
        public IDelegateCommand SaveRowsAsCustomEditCommand { get; }
        public IDelegateCommand DeleteRowCommand { get; }
        public IDelegateCommand AddGroupBeforeCommand { get; }
        public IDelegateCommand AddGroupAfterCommand { get; }
        public IDelegateCommand PlayRowCommand { get; }




        public TimelineViewModel Timeline { get; }
        
        /// <summary>
        /// Disposed in OnCloseRequested, so its lifetime ends when the menu closes.
        /// </summary>
        private readonly System.Reactive.Disposables.CompositeDisposable _disposables = new System.Reactive.Disposables.CompositeDisposable();


        public TimelineRowContextMenuViewModel(TimelineContentViewModelWithClips<TimelineViewModel> timelineContent, IEnumerable<RowViewModel> rows, IEventManager eventManager, IMvvmManager mvvManager,
            IAppActionService appActionService)
        {            
            _timelineContent = timelineContent;
            _eventManager = eventManager;
            Timeline = _timelineContent.Timeline;
            
            // ToList both fixes the set of rows and allows index access and Count, which DoPlayRow
            // and the label choices rely on.
            _selectedRows = rows.ToList();
            
            HideRowsCommand = mvvManager.CreateCommand(DoHideRows);
            FlagSelectedRowsCommand = mvvManager.CreateCommand<SKColor>(DoFlagSelectedRows);
            ExportRowsCommand = mvvManager.CreateCommand(DoExportRows);
            SaveRowsAsCustomEditCommand = mvvManager.CreateCommand(DoSaveRowsAsCustomEdit);
            // Reuses the content's own delete-clips command and adds closing the menu as a step
            // after it runs, so deleting closes the menu the same way the other actions do.
            DeleteRowCommand = _timelineContent.DeleteClipsCommand.CreateAsyncCommandWithAfterAction(OnCloseRequested);
            AddGroupBeforeCommand = mvvManager.CreateCommand(() => 
                AddGroupAtPosition(row => row.GetBeforePosition())); 
            AddGroupAfterCommand = mvvManager.CreateCommand(() =>
                AddGroupAtPosition(row => row.GetAfterPosition()));
            // The second delegate makes Play available only for exactly one row. With two rows
            // selected, the item is shown but cannot run.
            PlayRowCommand = mvvManager.CreateCommand(DoPlayRow, () => _selectedRows.Count == 1);

            Items = new List<ContextMenuItemViewModel>();

            // The Edit item is added only when the content is editable and actually provides a
            // selection-edit command, so a null command is never put in the menu.
            if (timelineContent.CanEdit && timelineContent.SelectionEditCommand != null)
            {
                Items.Add(new ContextMenuItemViewModel(Strings.EditMenu, timelineContent.SelectionEditCommand, 
                        appActionService.TryGetHotkeyForAppAction(ActionKeys.SelectionEditMode)){IconResourceName = "Edit"});
            }           

            Items.Add(new ContextMenuItemViewModel("Play Row (Double-click)", PlayRowCommand) { IconResourceName = "VideoPlaying"});
            Items.Add(ContextMenuItemViewModel.Splitter);
            
            // Clipboard items come from the timeline content, which is given OnCloseRequested so
            // those items can close this menu too.
            Items.AddRange(timelineContent.GetContextMenuClipboardItems(OnCloseRequested));
            Items.Add(ContextMenuItemViewModel.Splitter);
            if (timelineContent.CanEdit)
            {                
                // The picker starts from the timeline's current flag colour for the selected rows.
                // Choosing a colour runs FlagSelectedRowsCommand.
                Items.Add(new ColorPickerContextMenuItemViewModel(_selectedRows.Count() > 1 ? "Flag rows" : "Flag row", FlagSelectedRowsCommand, Timeline.SelectedRowsFlaggedColor));
            }

            // Hiding rows is offered only in an editable TimelinePanelViewModel. Other content
            // types skip this item even when editable.
            if (timelineContent.CanEdit && timelineContent is TimelinePanelViewModel)
            {
                Items.Add(new ContextMenuItemViewModel(_selectedRows.Count() > 1 ? "Hide rows" : "Hide row", HideRowsCommand));                
            }
            Items.Add(ContextMenuItemViewModel.Splitter);

            if (timelineContent is TimelinePanelViewModel)
            {               
                Items.Add(new ContextMenuItemViewModel(_selectedRows.Count() > 1 ? "Save rows as Custom Edit" : "Save row as Custom Edit", SaveRowsAsCustomEditCommand));
                
            }
            
            // Inserting a group needs exactly one row, because AddGroupAtPosition uses only the
            // first captured row to work out where to insert.
            if (timelineContent.CanEdit && timelineContent is SequencerPanelViewModel && _selectedRows.Count == 1)
            {
                Items.Add(new ContextMenuItemViewModel("Insert Group",
                    null,
                    new[]
                    {
                        new ContextMenuItemViewModel("Before...", AddGroupBeforeCommand),
                        new ContextMenuItemViewModel("After...", AddGroupAfterCommand),
                    }));
            }

                                    
            Items.Add(ContextMenuItemViewModel.Splitter);
            Items.Add(new ContextMenuItemViewModel(Strings.ExportMenu, ExportRowsCommand, null, null, appActionService.TryGetHotkeyForAppAction(ActionKeys.Export)));

            Items.Add(ContextMenuItemViewModel.Splitter);
            if (timelineContent.CanEdit)
            {
                Items.Add(new ContextMenuItemViewModel("Delete", DeleteRowCommand, null, null, appActionService.TryGetHotkeyForAppAction(ActionKeys.DeleteClip)) {IconResourceName = "TrashBin"});
            }            

            // Splitters are added unconditionally between optional groups. Some groups can
            // therefore end up empty, and this call works on the finished list.
            ContextMenuItemViewModel.RemoveRedundantSplitters(Items);
        }

        private void DoPlayRow()
        {
            // Repeats the single-row check from the command's can-execute delegate, so a direct
            // call with several rows does nothing.
            if (_selectedRows.Count != 1)
            {
                return;
            }

            var row = _selectedRows[0];
            

            // Playing works by making the row the timeline's activated row. This method starts no
            // playback of its own.
            Timeline.ActivatedRow = row;
            OnCloseRequested();
        }

        private void OnCloseRequested()
        {
            CloseRequested?.Invoke();
            // Disposing here ties cleanup to the menu closing, whichever action triggered the
            // close.
            _disposables.Dispose();
        }

        private void DoExportRows()
        {            
            // The request carries the descriptor of the whole timeline content. The captured rows
            // are not read here, and the menu is not closed.
            _eventManager.Raise<ShareEditRequestEvent, ShareEditRequestEventArgs>(new ExportEditRequestEventArgs(_timelineContent.GetDescriptor(), ShareEditRequestEventArgs.OperationType.Export, false));            
        }

        private void DoFlagSelectedRows(SKColor color)
        {
            // The timeline's own flag command is used, so it acts on the timeline's selection. If
            // that command cannot run for the colour, the menu stays open.
            if (Timeline.FlagSelectedRowsCommand.CanExecute(color))
            {
                Timeline.FlagSelectedRowsCommand.Execute(color);
                OnCloseRequested();
            }            
        }

        private void DoHideRows()
        {
            Timeline.HideRows(_selectedRows, true, true);
            OnCloseRequested();            
        }

        private string GetFriendlyTitleFromSelectedRows()
        {
            var title = string.Join(", ", _selectedRows.Select(r => r.Title));
            // Long titles are cut to 40 characters. For example, a 45-character joined title
            // becomes its first 37 characters plus "...". A title of 40 characters or fewer is
            // kept as it is.
            if (title.Length > 40)
            {
                title = title.Substring(0, 37) + "...";
            }

            return title;
        }

        

        private void DoSaveRowsAsCustomEdit()
        {            
            // The menu closes before the clips are gathered and the event is raised.
            OnCloseRequested();
            
            // Only CustomerClipIncidentViewModel incidents count. Distinct keeps a clip shared by
            // several rows to one entry, and each remaining clip is cloned for the custom edit
            // before its model is taken.
            var clips = _selectedRows.SelectMany(r => r.Incidents.OfType<CustomerClipIncidentViewModel>())
                .Select(i => i.Clip).Distinct().Select(c => c.CloneForCustomEdit().GetModel())                                                
                .ToArray();

            var event_ = new EditDataEventArgs(EditType.CustomEdit, false, false)
            {
                Title = GetFriendlyTitleFromSelectedRows(),
                Clips = clips
            };

            // Creating the edit is left to whoever handles CreateNewEditEvent. This class only
            // supplies the title and the clips.
            _eventManager.Raise<CreateNewEditEvent, EditDataEventArgs>(event_);
        }
        
        private void AddGroupAtPosition(Func<SequencerRowViewModel, InsertPosition> getPosition)
        {
            // The menu closes first even when the captured first row is not a
            // SequencerRowViewModel and nothing is inserted.
            OnCloseRequested();            
            
            // This uses the rows captured in the constructor, not the timeline's current
            // selection.
            if (_selectedRows.FirstOrDefault() is SequencerRowViewModel row)
            {
                // The delegate picks the side: GetBeforePosition for "Before..." and
                // GetAfterPosition for "After...".
                var position = getPosition(row);
                // The insertion is started but not awaited, so the method returns before the text
                // slide exists.
                _timelineContent.AddTextSlide(position, true).Forget();                
            }
            
            

        }
        

    }
}
