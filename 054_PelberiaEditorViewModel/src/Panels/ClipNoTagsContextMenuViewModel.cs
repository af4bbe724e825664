/*
 * Builds the right-click menu for clip rows when not every selected clip is taggable, so it offers
 * no tag entries. The constructor fills the inherited RootMenuItems in one fixed order: edit and
 * new-message items, clipboard items, flag and unwatched toggles, cue and add-to-edit items,
 * export, then delete. Splitters separate these groups. Items whose condition on the panel fails
 * are left out, and a final pass clears up splitters made redundant by those gaps. Each item's
 * hotkey comes from the app action service under the matching action key.
 */
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Resources;

namespace Pelberia.Editor.ViewModel.Panels;

public class ClipNoTagsContextMenuViewModel : ClipBaseContextMenuViewModel
{
    public ClipNoTagsContextMenuViewModel(
        ContentPanelBaseViewModel panelContent,
        CustomerClipRowBaseViewModel[] parentClips,
        Editor.Infrastructure.Events.IEventManager eventManager,
        IDataAggregator dataAggregator,
        IUserContext userContext,
        ITagHierarchyRepository tagHierarchyRepository,
        IMvvmManager mvvmManager,
        IScopeAccessProvider scopeAccessProvider,
        IAppActionService appActionService,
        IMediaControlStateProvider controlState
      )
        : base(panelContent, parentClips, dataAggregator, userContext, tagHierarchyRepository, mvvmManager, eventManager, scopeAccessProvider, controlState, appActionService)
    {
        // The Edit entry is offered only when the panel supplies a selection edit command, since
        // the item would have nothing to run otherwise.
        if (_panelContent.SelectionEditCommand is not null)
        {
            RootMenuItems.Add(new ContextMenuItemViewModel(Strings.EditMenu, _panelContent.SelectionEditCommand, hotKey: appActionService.TryGetHotkeyForAppAction(ActionKeys.Edit))
            {
                IconResourceName = "Edit"
            });
        }

        // The selection is counted once, at construction: one selected item adds New message,
        // while two or zero leave it out. The menu does not update if the selection changes
        // afterwards.
        if (_panelContent.GetSelectedItems().ToArray().Length == 1)
        {
            RootMenuItems.Add(new ContextMenuItemViewModel("New message...", NewMessageCommand, hotKey: appActionService.TryGetHotkeyForAppAction(ActionKeys.NewMessage))
            {
                IconResourceName = "ChatNew"
            });
        }

        RootMenuItems.Add(ContextMenuItemViewModel.Splitter);
        // The clipboard entries come from the base class and sit between two splitters, so they
        // form a group of their own.
        AddClipboardMenuItems();
        RootMenuItems.Add(ContextMenuItemViewModel.Splitter);

        if (_panelContent.CanToggleFlagClips())
        {
            RootMenuItems.Add(new ContextMenuItemViewModel("Flag Clip", ToggleFlagClipsCommand, hotKey: appActionService.TryGetHotkeyForAppAction(ActionKeys.Flag)));
        }

        if (_panelContent.CanMarkAsUnwatched())
        {
            RootMenuItems.Add(new ContextMenuItemViewModel("Mark as Unwatched", MarkAsUnwatchedCommand));
        }

        RootMenuItems.Add(ContextMenuItemViewModel.Splitter);

        // Cue Start and Cue End share CueCommand and differ only in the CuePosition they pass, so
        // the command must handle both values.
        RootMenuItems.Add(new ContextMenuItemViewModel("Cue Start", CueCommand, CuePosition.Start, hotKey: appActionService.TryGetHotkeyForAppAction(ActionKeys.Cue)));
        RootMenuItems.Add(new ContextMenuItemViewModel("Cue End", CueCommand, CuePosition.End, hotKey: appActionService.TryGetHotkeyForAppAction(ActionKeys.CueEnd)));

        RootMenuItems.Add(new ContextMenuItemViewModel(Strings.AddClipToEdit, AddToDestinationCommand, hotKey: appActionService.TryGetHotkeyForAppAction(ActionKeys.CopyTo)));

        RootMenuItems.Add(ContextMenuItemViewModel.Splitter);

        RootMenuItems.Add(new ContextMenuItemViewModel(Strings.ExportMenu, ExportCommand, hotKey: appActionService.TryGetHotkeyForAppAction(ActionKeys.Export)));

        RootMenuItems.Add(ContextMenuItemViewModel.Splitter);
        RootMenuItems.Add(new ContextMenuItemViewModel("Delete", DeleteCommand, hotKey: appActionService.TryGetHotkeyForAppAction(ActionKeys.Delete))
        {
            IconResourceName = "TrashBin"
        });

        // This runs last so it sees the finished list. For example, if neither Flag Clip nor Mark
        // as Unwatched is added, the splitters on either side of that group end up next to each
        // other.
        ContextMenuItemViewModel.RemoveRedundantSplitters(RootMenuItems);
    }
}
