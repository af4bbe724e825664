/*
 * Shows one content viewer in the scene as a list row with its display name, buttons to lock and
 * unlock the content, locking of a model viewer to the environment, and deletion behind a
 * confirmation submenu. SetupListEntry must run first. It caches the viewer, its setup and its
 * parent ViewerRoot, picks the highlight target, wires the buttons, and follows both the root's
 * lock changes and the viewer's formatted name. Locking to or from the environment does not change
 * the viewer in place: it sends a fresh model-viewer setup to the multiplayer state manager and
 * destroys the local viewer. DeleteListEntry drops listeners and subscriptions before the base
 * cleanup.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;

using BelvoTo.Synergy.Shared;
using BelvoTo.ContentSystem.Viewers;
using System;
using BelvoTo.ContentSystem;

using BelvoTo.Utilities;
using BelvoTo.InternalBackend.Analytics;
using Pelberia.Common.Multiplayer;

using Pelberia.Common.Procedures;

using Synergy.StateManager;
using Modules.SynergyXR_SynergyAppState;
using static UiKeyboard;

public class ContentListObjectEntry : ContentListBaseEntry
{
    [Header("Default content Entry")]
    [SerializeField] private TMP_Text _nameTxt = default;
    [SerializeField] private Button _makeEnvironmentBtn = default;
    [SerializeField] private Button _makeNormalBtn = default;
    [SerializeField] private Button _lockContentBtn = default;
    [SerializeField] private Button _unlockContentBtn = default;
    [SerializeField] private SynergyTooltipTrigger _lockBtnTooltip;
    [SerializeField] private SynergyTooltipTrigger _unlockBtnTooltip;
    [SerializeField] private Button _openDeleteMenuBtn = default;
    [SerializeField] private GameObject _normalMenu = default;

    [Header("Delete content entry")]
    [SerializeField] private GameObject _deleteMenu = default;
    [SerializeField] private Button _deleteBtn = default;
    [SerializeField] private Button _closeDeleteMenuBtn = default;

    [Header("Mesh holder")]
    [SerializeField] private OverlayButtonMeshHolder _meshHolder;

    [Header("References")]
    [SerializeField] private OverlayMeshHighlighter _meshHighlighter;

    private bool _isEnvironment = false;
    private bool _isModelViewer;
    private bool _isProcedure;

    private IContentViewer _viewer;
    private ContentViewerSetup _viewerSetup;
    private ViewerRoot _activeViewerRoot;

    private MultiplayerStateManager _multiplayerStateManager;

    /// <summary>
    /// Raised with the viewer and its newly generated setup just before that setup is sent to the
    /// state manager.
    /// </summary>
    public Action<(IContentViewer, ContentViewerSetup)> OnEnvironmentLock;

    public void SetupListEntry(IContentViewer viewer, MultiplayerStateManager stateManager)
    {
        _deleteMenu.SetActive(false);
        // Each setup starts on the normal menu, which closes any delete confirmation left open.
        _normalMenu.SetActive(true);

        _viewer = viewer;

        // The root is searched from the viewer's own object upward, so it may sit on the viewer or
        // on any parent.
        _activeViewerRoot = viewer.GetTransform().gameObject.GetComponentInParent<ViewerRoot>();

        _viewerSetup = _viewer.GetContentViewerSetup();
        // Read once here; the environment buttons below are chosen from this value and are not
        // refreshed later.
        _isEnvironment = _viewerSetup.EnvironmentLocked;
        // Roots holding DOCUMENT media lock through the procedure viewer's network sync instead of
        // the root toggle.
        _isProcedure = _activeViewerRoot.MediaType == ContentType.DOCUMENT;

        _multiplayerStateManager = stateManager;

        _isModelViewer = _viewerSetup is ModelViewerSetup;

        if (viewer.GetContentType() == ContentType.MEASUREMENT_HANDLE)
        {
            // Measurement handles highlight the object of their link rather than their own
            // transform; if the root's viewer is not a MeasurementHandleViewer, the highlight
            // target is left unchanged.
            var handleViewer = ((CommonViewerRoot)_activeViewerRoot).Viewer as MeasurementHandleViewer;

            if (handleViewer != null)
            {
                _meshHolder.HighlightGameObject = handleViewer.GetLink()?.Highlight;
            }
        }
        else
        {
            _meshHolder.HighlightGameObject = viewer.GetTransform().gameObject;
        }

        string nameString = "";
        string formattedSetupTitle = viewer.FormattedDisplayState?.FormattedDisplayName;

        // A formatted display name wins and is followed for later changes. Otherwise the first
        // content setup's title is used, and measurement handles or setups with no content get an
        // empty name.
        if (string.IsNullOrEmpty(formattedSetupTitle))
        {
            if (_viewerSetup.ContentSetups.Count > 0 && viewer.GetContentType() != ContentType.MEASUREMENT_HANDLE)
            {
                nameString = _viewerSetup.ContentSetups[0].GetDisplayTitle();
            }
        }
        else
        {
            nameString = viewer.FormattedDisplayState.FormattedDisplayName.Value;

            this.Subscribe(SetEntryNameText, viewer.FormattedDisplayState?.FormattedDisplayName);
        }

        _nameTxt.text = nameString;

        _makeEnvironmentBtn.onClick.AddListener(BtnLockToEnvironment);
        _makeNormalBtn.onClick.AddListener(BtnUnlockFromEnvironment);
        _lockContentBtn.onClick.AddListener(BtnLockContent);
        _unlockContentBtn.onClick.AddListener(BtnUnlockContent);
        _openDeleteMenuBtn.onClick.AddListener(BtnOpenDeleteMenu);
        _closeDeleteMenuBtn.onClick.AddListener(BtnCloseDeleteMenu);
        _deleteBtn.onClick.AddListener(DeleteViewer);

        SetLockState(_viewerSetup.LockedState);
        // The buttons first show the current lock state and then follow every change the root
        // reports.
        _activeViewerRoot.OnLockChanged += SetLockState;

        // Only model viewers can be locked to the environment; while one is environment-locked,
        // the content lock buttons and their tooltips are disabled.
        if (_isModelViewer)
        {
            _makeEnvironmentBtn.gameObject.SetActive(!_isEnvironment);
            _makeNormalBtn.gameObject.SetActive(_isEnvironment);

            _lockContentBtn.interactable = !_isEnvironment;
            _unlockContentBtn.interactable = !_isEnvironment;
            _lockBtnTooltip.enabled = !_isEnvironment;
            _unlockBtnTooltip.enabled = !_isEnvironment;
        }
        else
        {
            _makeEnvironmentBtn.gameObject.SetActive(false);
            _makeNormalBtn.gameObject.SetActive(false);
        }

        RefreshUi();
    }

    private void SetEntryNameText()
    {
        if (_viewer == null)
            return;

        _nameTxt.text = _viewer.FormattedDisplayState?.FormattedDisplayName;
    }

    private void BtnLockToEnvironment()
    {
        // Builds a CustomAnalyticsEvent recording the new lock state before acting.
        new CustomAnalyticsEvent("SettingEnvironmentLock", new Dictionary<string, object> { { "LockState", "true" } });

        _viewerSetup.EnvironmentLocked = true;
        // Environment lock and unlock share this flow and differ only in the flag stored on the
        // setup.
        _activeViewerRoot.SetToggleLock(false, true);

        SetViewerLockedOnMaster();
    }

    private void BtnUnlockFromEnvironment()
    {
        new CustomAnalyticsEvent("SettingEnvironmentLock", new Dictionary<string, object> { { "LockState", "false" } });

        _viewerSetup.EnvironmentLocked = false;
        _activeViewerRoot.SetToggleLock(false, true);

        SetViewerLockedOnMaster();
    }

    private void BtnLockContent()
    {
        if (_isProcedure)
        {
            // Procedure viewers (DOCUMENT) are locked through their network sync rather than the root toggle.
            LockProcedure();
        }
        else
        {
            _activeViewerRoot.SetToggleLock(true, true);
        }

        // The mesh highlight is refreshed after either lock path.
        _meshHighlighter.SetMeshHighlight();
    }
    private void LockProcedure()
    {
        var procedureViewer = ((CommonViewerRoot)_activeViewerRoot).Viewer as ProcedureViewer;
        // If the root's viewer is not a ProcedureViewer, the request is skipped.
        if (procedureViewer != null)
        {
            procedureViewer.GetNetworkSync().RequestSetToggleLock(true);
        }
    }

    private void BtnUnlockContent()
    {
        _activeViewerRoot.SetToggleLock(false, true);

        _meshHighlighter.SetMeshHighlight();
    }

    private void BtnOpenDeleteMenu()
    {
        _deleteMenu.SetActive(true);
        _normalMenu.SetActive(false);
    }

    private void BtnCloseDeleteMenu()
    {
        _deleteMenu.SetActive(false);
        _normalMenu.SetActive(true);
    }

    private void SetViewerLockedOnMaster()
    {
        // Check, if viewer type is compatible with locking as environment
        ContentViewerSetup setupData = _viewer.GenerateSetupBasedOnInputFields();
        // A non-model setup only logs an error, and the local viewer is kept.
        if (!(setupData is ModelViewerSetup modelViewerSetup))
        {
            Debug.LogError("Can't set Environment Lock for non-ModelViewers.");
            return;
        }

        // Note: This has been overriden by ModelViewer with its instance field values at the start of this fn
        modelViewerSetup.UniqueId = ContentViewerUniqueIdManager.GetAvailable();

        // The copy has just been given a fresh id from ContentViewerUniqueIdManager. Listeners are
        // told first, then the state manager creates the master copy, and only then is the local
        // viewer destroyed, so the setup is taken before the viewer goes away.
        OnEnvironmentLock?.Invoke((_viewer, setupData));
    
        // create a master copy of the viewer by sending its data
        _multiplayerStateManager.SetViewerLockedOnMaster(modelViewerSetup);

        // destroy local copy
        DeleteViewer();
    }

    private void DeleteViewer()
    {
        // Destroys only the viewer, not this row.
        _viewer.DestroyViewer(false);
    }

    public override void DeleteListEntry()
    {
        _makeEnvironmentBtn.onClick.RemoveListener(BtnLockToEnvironment);
        _makeNormalBtn.onClick.RemoveListener(BtnUnlockFromEnvironment);
        _deleteBtn.onClick.RemoveListener(DeleteViewer);

        // The root may already be gone when the row is removed, so the unsubscription is guarded.
        if (_activeViewerRoot != null)
        {
            _activeViewerRoot.OnLockChanged -= SetLockState;
        }

        // Ends the display-name subscription made in SetupListEntry.
        this.ClearAllSubscriptions();

        base.DeleteListEntry();
    }

    private void SetLockState(bool locked)
    {
        // Exactly one of the two buttons shows: lock while unlocked, and unlock while locked.
        _lockContentBtn.gameObject.SetActive(!locked);
        _unlockContentBtn.gameObject.SetActive(locked);
    }
}
