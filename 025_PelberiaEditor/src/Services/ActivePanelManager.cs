using DynamicData.Kernel;
using Pelberia.Client.Telemetry;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Telemetry;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.HotKeys;
using Pelberia.Editor.Services.Interfaces;
using LanvaLix.Editor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Editor.Services;

/// <summary>
/// Keeps per-placement active panels, the playing panel, the target recipient, and two edit lists
/// (opening and active) guarded by one lock; handlers run on background threads.
/// </summary>
public class ActivePanelManager : ServiceWithEvents
{
    #region Interface implementation

    public event Action EditsChanged;
    public event EventHandler ActivePlaybackPanelChanged;
    public event EventHandler DefaultRecepientPanelChanged;

    /// <summary>
    /// Rouses the handler to enable/disable tools depending on what content is active
    /// </summary>
    public event EventHandler<PanelPlacementChangedEventArgs> ActivePanelChanged;

    /// <summary>
    /// Gets the last panel that was active
    /// </summary>
    public PanelPlacement LastActivePlacement { get; private set; } = PanelPlacement.Main;

    /// <summary>
    /// Gets the panel that is the target recipient panel
    /// </summary>
    public PanelDescriptor TargetRecepientPanel
    {
        get => _targetRecepientPanel;
        private set
        {
            if (_targetRecepientPanel != value)
            {
                _targetRecepientPanel = value;
                DefaultRecepientPanelChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Gets the panel that is currently playing edit content
    /// </summary>
    public PanelDescriptor ActivePlaybackPanel
    {
        get => _activePlaybackPanel;
        internal set
        {
            if (_activePlaybackPanel != value)
            {
                _activePlaybackPanel = value;
                ActivePlaybackPanelChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
    public event EventHandler<PanelAlertEventArgs> PanelAlertRequested;
    /// <summary>
    /// True if the panel provided is the last active panel, or has the same 
    /// placement as the last active panel
    /// </summary>
    /// <param name="other">The panel to test</param>
    public bool IsLastActivePanel(PanelDescriptor other)
    {
        // LastActivePlacement starts at Main, one of the six placements seeded in the constructor.
        return _activePanels[LastActivePlacement].Equals(other);
    }

    /// <summary>
    /// True if the panel provided is the active panel at its placement
    /// </summary>
    /// <param name="other">The panel to test</param>
    public bool IsActivePanel(PanelDescriptor other)
    {
        // Indexer throws for a placement outside the six seeded keys; an unloaded placement holds
        // PanelDescriptor.None, so Equals compares against None.
        return _activePanels[other.Placement].Equals(other);
    }

    /// <summary>
    /// True if the PanelDescriptor provided is the last active AND playing edit content
    /// </summary>
    /// <param name="other">The panel to test</param>
    public bool IsLastActivePlaybackPanel(PanelDescriptor other)
        => ActivePlaybackPanel?.Equals(other) ?? false;

    /// <summary>
    /// True if the PanelDescriptor provided's active edit content is also loaded to the active playback panel
    /// </summary>
    /// <param name="other">The panel to test</param>
    public bool IsPlayingActiveEdit(PanelDescriptor other)
        => ActivePlaybackPanel?.EditEquals(other) ?? false;

    /// <summary>
    /// Gets the play panel that is active
    /// </summary>
    /// <param name="placement">The placement of the panel being requested</param>
    public PanelDescriptor GetActivePanel(PanelPlacement placement)
    {
        return _activePanels[placement];
    }

    /// <summary>
    /// Gets the active panel that was just active
    /// </summary>
    public PanelDescriptor GetLastActivePanel()
    {
        return _activePanels[LastActivePlacement];
    }

    /// <summary>
    /// True if the provided edit Id is open in a media panel
    /// Optional "Except" param evaluates opened panel mask against panel(s) 
    /// placements exclusion
    /// </summary>
    /// <param name="editId"></param>
    public bool HasActiveEdit(string editId, PanelPlacement? atPlacement = null, PanelPlacement? exceptPlacement = null)
    {
        // Null and empty ids are both rejected, so a missing id is never treated as "not active".
        if (string.IsNullOrEmpty(editId))
            throw new ArgumentNullException(nameof(editId));
        lock (_openingAndActiveEditsLocker)
        {
            // Null entries are skipped; the query stays lazy, so Any must run inside the lock.
            IEnumerable<EditMasterViewLight> filteredByEditId = ActiveEdits.Where(e => e != null && e.EditId == editId);
            //Checking if edit is at a certain placement
            if (atPlacement != null)
            {
                // atPlacement wins when both filters are given; exceptPlacement is then ignored.
                return filteredByEditId.Any(e => e.Placement == atPlacement);
                //Check if edit is not at certain placement
            }
            else if (exceptPlacement != null)
            {
                // True if the edit is open in any other placement, for example Main and Cut1 open
                // with exceptPlacement Main gives true.
                return filteredByEditId.Any(e => e.Placement != exceptPlacement);
            }
            return filteredByEditId.Any();
        }
    }

    /// <summary>
    /// True if the provided edit Id is in the process of being opened in a media panel
    /// Optional "Except" param evaluates opened panel mask against panel(s) 
    /// placements exclusion
    /// </summary>
    /// <param name="editId"></param>
    public bool HasOpeningEdit(string editId, PanelPlacement? atPlacement = null, PanelPlacement? exceptPlacement = null)
    {
        if (string.IsNullOrEmpty(editId))
            throw new ArgumentNullException(nameof(editId));
        lock (_openingAndActiveEditsLocker)
        {
            // Same filter rules as HasActiveEdit, applied to edits still being opened.
            IEnumerable<EditMasterViewLight> filteredByEditId = OpeningEdits.Where(e => e != null && e.EditId == editId);
            //Checking if edit is at a certain placement
            if (atPlacement != null)
            {
                return filteredByEditId.Any(e => e.Placement == atPlacement);
                //Check if edit is not at certain placement
            }
            else if (exceptPlacement != null)
            {
                return filteredByEditId.Any(e => e.Placement != exceptPlacement);
            }
            return filteredByEditId.Any();
        }
    }

    /// <summary>
    /// True if the provided edit Id is open is in the process of being opened,
    /// or is already active, in a media panel.
    /// Optional "Except" param evaluates opened panel mask against panel(s) 
    /// placements exclusion
    /// </summary>
    /// <param name="editId"></param>
    public bool HasOpeningOrActiveEdit(string editId, PanelPlacement? atPlacement = null, PanelPlacement? exceptPlacement = null)
        => HasOpeningEdit(editId, atPlacement, exceptPlacement) || HasActiveEdit(editId, atPlacement, exceptPlacement);

    public int ActiveEditsCount()
    {
        lock (_openingAndActiveEditsLocker)
        {
            return ActiveEdits.Count;
        }
    }

    /// <summary>
    /// Sets the target recepient panel
    /// </summary>
    public void SetTargetRecepientPanel(PanelDescriptor panel)
    {
        // Null is stored as None so readers never see a null recipient.
        TargetRecepientPanel = panel ?? PanelDescriptor.None;
    }

    /// <summary>
    /// Clears the target recepient panel
    /// </summary>
    public void ClearTargetRecepientPanel(PanelDescriptor panel)
    {
        // Only clears when the given panel is the current target, so a stale caller cannot clear a
        // newer target.
        if (TargetRecepientPanel != PanelDescriptor.None && TargetRecepientPanel.Equals(panel))
        {
            TargetRecepientPanel = PanelDescriptor.None;
        }
    }

    #endregion

    #region Fields

    private readonly ISelectedFolderService _selectedFolderService;
    private readonly IFnHotKeyQuery _fnHotKeyQuery;
    /// <summary>
    /// Guards ActiveEdits and OpeningEdits; _activePanels and the panel properties are not covered
    /// by it.
    /// </summary>
    private readonly object _openingAndActiveEditsLocker = new();
    private readonly List<EditMasterViewLight> ActiveEdits = [];
    private readonly List<EditMasterViewLight> OpeningEdits = [];
    private readonly Dictionary<PanelPlacement, PanelDescriptor> _activePanels;
    private PanelDescriptor _targetRecepientPanel = PanelDescriptor.None;
    private PanelDescriptor _activePlaybackPanel = PanelDescriptor.None;

    /// <summary>
    /// Mutable id and placement so renames and moves update entries in place rather than remove and
    /// re-add.
    /// </summary>
    private class EditMasterViewLight(string editId, PanelPlacement placement)
    {
        public string EditId { get; private set; } = editId;
        public PanelPlacement Placement { get; private set; } = placement;
        public void UpdateId(string id)
        {
            EditId = id;
        }
        public void UpdatePlacement(PanelPlacement placement)
        {
            Placement = placement;
        }
    }
    #endregion

    #region Constructors

    public ActivePanelManager(IEventManager eventsManager, ISelectedFolderService selectedFolderService, IFnHotKeyQuery fnHotKeyQuery)
        : base(eventsManager)
    {
        _selectedFolderService = selectedFolderService;
        _fnHotKeyQuery = fnHotKeyQuery;

        // Every placement is seeded with None so indexer lookups on these keys never throw.
        _activePanels = new Dictionary<PanelPlacement, PanelDescriptor>
            {
                { PanelPlacement.Main, PanelDescriptor.None },
                { PanelPlacement.Beta, PanelDescriptor.None },
                { PanelPlacement.Cut1, PanelDescriptor.None },
                { PanelPlacement.Cut2, PanelDescriptor.None },
                { PanelPlacement.Cut3, PanelDescriptor.None },
                { PanelPlacement.Cut4, PanelDescriptor.None }
            };

        // All handlers run on background threads, so subscribers to the events raised here are
        // called off the UI thread.
        Subscribe<ActivePanelChangedEvent, PanelChangedEventArgs>(ActivePanelChangedEventHandler, ThreadOption.BackgroundThread);
        Subscribe<PanelUnloadedEvent, PanelEventArgs>(PanelUnloadedEventHandler, ThreadOption.BackgroundThread);
        Subscribe<EditViewChangedEvent, EditViewChangedEventArgs>(EditViewChangedEventHandler, ThreadOption.BackgroundThread);
        Subscribe<MediaPlayerLoadContentEvent, MediaPlayerLoadContentEventArgs>(MediaPlayerLoadContentEventHandler, ThreadOption.BackgroundThread);
        Subscribe<OpeningExistingEditEvent, OpeningExistingEditEventArgs>(OpeningExistingEditEventHandler, ThreadOption.BackgroundThread);
    }

    #endregion

    #region Query methods

    /// <summary>
    /// Gets the selected folder for a given edit type
    /// </summary>
    /// <param name="editType"></param>
    public string GetSelectedFolder(EditType editType)
    {
        return _selectedFolderService.GetSelectedFolder(editType);
    }

    public Optional<string> GetTargetCustomEditIdForHandlingAction(ActionKeys actionKey)
    {
        return _fnHotKeyQuery.GetTargetCustomEditId(actionKey);
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Raises a panel alert request
    /// </summary>
    public void RequestPanelAlert(string editId, PanelPlacement placement, AlertMode mode = AlertMode.Flash)
    {
        PanelAlertRequested?.Invoke(this, new PanelAlertEventArgs(editId, placement, mode));
    }

    /// <summary>
    /// Returns the number of EditMasterViews (including those that are currently being opened 
    /// and are not yet open/ready to receive events) with the specified Edit Id
    /// </summary>
    /// <param name="editId">The Id of the edit whos open panel count is being requested</param>
    public int OpeningOrActiveEditCountFor(string editId)
    {
        lock (_openingAndActiveEditsLocker)
        {
            // Ids are compared without null filtering; a pending edit counted here is also counted
            // again once active only if it was not removed from OpeningEdits.
            return OpeningEdits.Count(x => x.EditId == editId) + ActiveEdits.Count(x => x.EditId == editId);
        }
    }
    #endregion

    #region Helpers

    /// <summary>
    /// Handles active panel changed events
    /// </summary>
    private void ActivePanelChangedEventHandler(PanelChangedEventArgs args)
    {
        var panel = args?.PanelDescriptor;
        if (panel == null) return;

        lock (_activePanels)
        {
            // Replaces whatever panel held this placement; the last writer wins.
            _activePanels[panel.Placement] = panel;
            LastActivePlacement = panel.Placement;

            ActivePanelChanged?.Invoke(this, new PanelPlacementChangedEventArgs(panel, panel.Placement));
        }
    }

    /// <summary>
    /// Handles PanelUnloaded events
    /// </summary>
    private void PanelUnloadedEventHandler(PanelEventArgs args)
    {
        // Only clears the slot if the unloaded panel is still the one recorded there, so a newer
        // panel at the same placement stays active.
        lock (_activePanels)
        {
            if (_activePanels[args.PanelDescriptor.Placement].Id == args.PanelDescriptor.Id)
            {
                _activePanels[args.PanelDescriptor.Placement] = PanelDescriptor.None;

                ActivePanelChanged?.Invoke(this, new PanelPlacementChangedEventArgs(
                    PanelDescriptor.None, args.PanelDescriptor.Placement));
            }
        }


        // Raised on every unload, even when the active panel slot was left unchanged.
        EditsChanged?.Invoke();

        // Playback panel is reset when the unloaded panel matches its edit and placement, so no
        // unloaded panel stays marked as playing.
        if (ActivePlaybackPanel != null && ActivePlaybackPanel.EditPlacementEquals(args.PanelDescriptor))
            ActivePlaybackPanel = PanelDescriptor.None;
    }
    /// <summary>
    /// Handles EditViewChanged events
    /// </summary>
    private void EditViewChangedEventHandler(EditViewChangedEventArgs args)
    {
        if (args is EditIdChangedEventArgs editIdChanged)
        {
            lock (_openingAndActiveEditsLocker)
            {
                // Renames every active entry with the previous id, across all placements.
                foreach (EditMasterViewLight e in ActiveEdits.Where(e => e.EditId == editIdChanged.PreviousEditId))
                {
                    e.UpdateId(args.EditId);
                }
            }
            EditsChanged?.Invoke();
        }
        else if (args is EditPlacementChangedEventArgs editPlacementChanged)
        {
            lock (_openingAndActiveEditsLocker)
            {
                // Only the entry at the previous placement moves, so the same edit open elsewhere
                // keeps its placement.
                foreach (EditMasterViewLight e in ActiveEdits.Where(e => e.EditId == editPlacementChanged.EditId && e.Placement == editPlacementChanged.PreviousPlacement))
                {
                    e.UpdatePlacement(args.Placement);
                }
            }
            EditsChanged?.Invoke();
        }
        else
        {
            lock (_openingAndActiveEditsLocker)
            {
                //For ActiveEdits - when character/text/phrase change do nothing (not added until loaded and unloaded)
                if (args.IsUnloaded)
                {
                    // Remove returns false for a null match, so the open-edit meter is decremented
                    // only when an entry was actually removed.
                    if (ActiveEdits.Remove(ActiveEdits.FirstOrDefault(e => e.EditId == args.EditId && e.Placement == args.Placement)))
                        OpenTelemetryClient.Instance.Meter.AddOpenEditCount(-1, args.EditType);
                    // Also drops a pending entry, so an edit unloaded before finishing opening
                    // does not linger as opening.
                    OpeningEdits.Remove(OpeningEdits.FirstOrDefault(e => e.EditId == args.EditId && e.Placement == args.Placement));
                }
                else
                {
                    // No duplicate check: a repeated load at the same placement adds a second
                    // entry and increments the meter again.
                    ActiveEdits.Add(new EditMasterViewLight(args.EditId, args.Placement));
                    OpenTelemetryClient.Instance.Meter.AddOpenEditCount(1, args.EditType);
                    // Once loaded the edit is active, so its opening entry is removed to avoid
                    // counting it twice.
                    OpeningEdits.Remove(OpeningEdits.FirstOrDefault(e => e.EditId == args.EditId && e.Placement == args.Placement));
                }
            }
            EditsChanged?.Invoke();
        }
    }

    private void MediaPlayerLoadContentEventHandler(MediaPlayerLoadContentEventArgs args)
    {
        ActivePlaybackPanel = args.Panel;
    }

    private void OpeningExistingEditEventHandler(OpeningExistingEditEventArgs args)
    {
        lock (_openingAndActiveEditsLocker)
        {
            // Skips duplicates so repeated open requests for the same edit and placement leave one
            // pending entry.
            if (OpeningEdits.FirstOrDefault(e => e.EditId == args.EditId && e.Placement == args.Placement) is null)
                OpeningEdits.Add(new EditMasterViewLight(args.EditId, args.Placement));
        }
    }

    #endregion
}
