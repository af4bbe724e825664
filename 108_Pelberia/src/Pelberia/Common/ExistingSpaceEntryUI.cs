/*
 * Displays one existing space as a row in the space browser and turns its button clicks into
 * actions: launching, renaming, duplicating, deleting, and featuring or unfeaturing the space. The
 * provider calls AssignValues for each entry. It stores the entry and its callbacks, fills the
 * texts, sets button interactability from one permission, and shows the feature buttons based on
 * another permission and the space's featured tag. Rename, duplicate and delete open popups
 * parented to the SessionBrowser frame, and on confirm call the matching handler on the shared
 * SpaceListState. Featuring goes back through callbacks supplied by the provider rather than
 * touching the state directly.
 */
using System;
using System.Collections.Generic;
using Common.CVI;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.ContentSystem.PermissionSystem;
using BelvoTo.Utilities;

namespace Pelberia.Common
{
    public class ExistingSpaceEntryUI : BaseEntryUI
    {
        [SerializeField] private Button _launchBtn;
        [SerializeField] private TMP_Text _spaceName;
        [SerializeField] private TMP_Text _description;
        [SerializeField] private Button _renameBtn;
        [SerializeField] private Button _duplicateBtn;
        [SerializeField] private Button _deleteBtn;
        [SerializeField] private Button _setFeaturedBtn;
        [SerializeField] private Button _unFeatureBtn;
        /// <summary>
        /// Shown whenever the space is featured and featuring is displayed, independent of the
        /// featured permission, unlike the two feature buttons.
        /// </summary>
        [SerializeField] private RectTransform _buttonLessFeatured;
        [SerializeField] private Image _featuredStateImage;
        [SerializeField] private Sprite _featuredIcon;
        [SerializeField] private Sprite _unFeaturedIcon;
        [Header("Permission")]
        [SerializeField] private SynergyPermission _featuredPermission;
        [SerializeField] private SynergyPermission _buttonUsePermission;
        /// <summary>
        /// Overlay activated when the user lacks _buttonUsePermission, covering the action buttons.
        /// </summary>
        [SerializeField] private GameObject _buttonPermissionOccluder;
        
        private ExistingSpaceDataEntry _existingSpaceDataEntry;
        private Action<ExistingSpaceDataEntry, Sprite> _selectSpaceAction;
        private Action<BelvoTo.InternalBackend.BackendFileInfo> _favoriteAction;
        private Action<BelvoTo.InternalBackend.BackendFileInfo> _unFavoriteAction;
        /// <summary>
        /// Cached from _buttonUsePermission on every AssignValues, so a re-assign picks up
        /// permission changes.
        /// </summary>
        private bool _hasPermission;
        private bool _showFeatured;
        /// <summary>
        /// Read from the space's tags on each AssignValues, and flipped locally by the feature and
        /// unfeature clicks so a second click cannot fire the callback again.
        /// </summary>
        private bool _isFeatured;
        /// <summary>
        /// Fetched in Start; rename, duplicate and delete route through its CallbackHandler, so
        /// those buttons rely on Start having run.
        /// </summary>
        private SpaceListState _spaceListState;

        /// <summary>
        /// Listeners are added here rather than in AssignValues, because AssignValues runs again on
        /// every display update and would stack duplicate handlers.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            _featuredPermission?.Initialize();
            _spaceListState = SynergyStateManager.GetSingleton<SpaceListState>();
            AssignBtnOnClickListeners();
        }
        
        private void AssignBtnOnClickListeners()
        {
            // The launch button is the only button treated as required; the others are optional in
            // the prefab and checked for null.
            _launchBtn.onClick.AddListener(OnBtnClick); 
            if (_renameBtn != null)
            {
                _renameBtn.onClick.AddListener(OnRenameClick);
            }
            if (_duplicateBtn != null)
            {
                _duplicateBtn.onClick.AddListener(OnDuplicateClick); 
            }
            if (_deleteBtn != null)
            {
                _deleteBtn.onClick.AddListener(OnDeleteClick); 
            }
            if (_setFeaturedBtn != null)
            {
                _setFeaturedBtn.onClick.AddListener(SetSpaceAsFavoriteClicked);
            }
            if (_unFeatureBtn != null)
            {
                _unFeatureBtn.onClick.AddListener(UnfavoriteSpaceClicked);
            }
        }

        /// <summary>
        /// Safe to call repeatedly for the same component; every call overwrites the entry,
        /// callbacks and all permission-dependent UI state.
        /// </summary>
        public void AssignValues(ExistingSpaceDataEntry data, Action<ExistingSpaceDataEntry, Sprite> selectSpaceAction, Action<BelvoTo.InternalBackend.BackendFileInfo> spaceFavorite, Action<BelvoTo.InternalBackend.BackendFileInfo> spaceUnFavorite, bool showFeatured = true)
        {
            _hasPermission = PermissionManager.HasPermission(_buttonUsePermission);
            _showFeatured = showFeatured;
            
            _existingSpaceDataEntry = data;
            _selectSpaceAction = selectSpaceAction;
            _favoriteAction = spaceFavorite;
            _unFavoriteAction = spaceUnFavorite;
            _spaceName.text = data.FileInfo.GetDisplayTitle();
            // A missing MetaData leaves the description text null, shown as empty.
            _description.text = data.FileInfo.MetaData?.Description;

            if (_buttonPermissionOccluder != null)
            {
                _buttonPermissionOccluder.SetActive(!_hasPermission);
                _buttonPermissionOccluder.GetComponent<HandheldOnlyInfo>().Setup(_hasPermission);
            }
            
            SetButtonPermission();
            SetPermission(_hasPermission);
            
            //Set UI for if the state is favorite
            SetUIStateFeatured();
        }
        
        /// <summary>
        /// Action buttons stay visible without permission but become non-interactable; their
        /// visibility for featuring is decided separately in SetUIStateFeatured.
        /// </summary>
        private void SetButtonPermission()
        {
            if (_duplicateBtn != null)
            {
                _duplicateBtn.interactable = _hasPermission;
            }
            if (_renameBtn != null)
            {
                _renameBtn.interactable = _hasPermission;
            }
            if (_deleteBtn != null)
            {
                _deleteBtn.interactable = _hasPermission;
            }
            if (_setFeaturedBtn != null)
            {
                _setFeaturedBtn.interactable = _hasPermission;
            }
            if (_unFeatureBtn != null)
            {
                _unFeatureBtn.interactable = _hasPermission;
            }
        }

        private void SetUIStateFeatured() 
        {
            // A null permission asset counts as granted, so prefabs without one always allow
            // featuring.
            bool hasFeaturedPermission = _featuredPermission == null || PermissionManager.HasPermission(_featuredPermission);
            
            // Featured state comes only from the backend tag, so a local click does not change it
            // until the provider reassigns updated data.
            _isFeatured = _existingSpaceDataEntry.FileInfo.tags.Contains("|sxr|workspacefeatured");
            
            //SET FEATURED UI
            if (_setFeaturedBtn != null)
            {
                // Example: a featured space with permission and _showFeatured true hides this
                // button and shows the unfeature button below; with _showFeatured false, both are
                // hidden.
                _setFeaturedBtn.gameObject.SetActive(!_isFeatured && hasFeaturedPermission && _showFeatured);   
            }
            
            //UNFEATURE UI
            if (_unFeatureBtn != null)
            {
                _unFeatureBtn.gameObject.SetActive(_isFeatured && hasFeaturedPermission && _showFeatured);
            }

            if (_buttonLessFeatured != null)
            {
                bool isFeatured = _isFeatured && _showFeatured;
                _buttonLessFeatured.gameObject.SetActive(isFeatured);
            }

            if (_featuredStateImage != null)
            {
                // The state image is hidden for unfeatured spaces, so the unfeatured sprite is
                // only assigned, not displayed, while inactive.
                _featuredStateImage.gameObject.SetActive(_isFeatured);
                _featuredStateImage.sprite = _isFeatured ? _featuredIcon : _unFeaturedIcon;
            }
            
        }

        /// <summary>
        /// Parameterless delegate type for the close actions below, so a variable can hold it and
        /// be nulled to cancel the action.
        /// </summary>
        private delegate void PopupCloseDelegate();

        /// <summary>
        /// newSpaceName is captured by the popup input callback and the Rename button lambda, so
        /// Rename sends whatever text was last entered.
        /// </summary>
        private void OnRenameClick()
        {
            string newSpaceName = "";

            List<PopupButton> buttons = new List<PopupButton>
            {
                new PopupButton("Cancel", () => _spaceListState.SpaceAvailable.Set(Availability.AVAILABLE)),
                new PopupButton("Rename", () => _spaceListState.CallbackHandler.RenameSpaceEntry(_existingSpaceDataEntry.FileInfo, newSpaceName)),
            };

            // Marks the list as outdated while the popup is open; the ExistingSpaceProvider
            // handler for SpaceAvailable clears its listing for non-available states.
            _spaceListState.SpaceAvailable.Set(Availability.OUTDATED);
            
            Transform parent = FindObjectOfType<SessionBrowser>()._browserFrame.transform;
            SynergyPopup popup =  PopupManager.Instance.CallInputPopupWithParent("Rename Space", _existingSpaceDataEntry.FileInfo.GetDisplayTitle(), (input) => newSpaceName = input, PopupManager.MessageType.PROMPT_RENAME_PROJECT, buttons, parent);
            // Closing the popup by any path sets the state back to AVAILABLE, which makes the
            // provider rebuild the list from SpaceList.
            popup.OnPopupClose += (_) => _spaceListState.SpaceAvailable.Set(Availability.AVAILABLE);
        }

        private void OnBtnClick()
        {
            // _sprite is supplied by BaseEntryUI and passed to the caller along with the entry.
            _selectSpaceAction?.Invoke(_existingSpaceDataEntry, _sprite);
        }
        
        private void OnDuplicateClick()
        {
            string newSpaceName = "";

            // No callback function needed for cancel button to function properly
            List<PopupButton> buttons = new List<PopupButton>
            {
                new PopupButton("Cancel"),
                new PopupButton("Save copy", () => _spaceListState.CallbackHandler.DuplicateSpaceEntry(_existingSpaceDataEntry.FileInfo, newSpaceName)),
            };

            SessionBrowser sessionBrowser = GameObject.FindObjectOfType<SessionBrowser>();
            // Activates the frame's invisible close button while the popup is open, so the frame
            // can be dismissed around the popup.
            sessionBrowser._browserFrame._invisibleCloseBtn.gameObject.SetActive(true);
            
            Transform parent = sessionBrowser._browserFrame.transform;
            // The input defaults to the current title plus " Copy"; if the user never types,
            // newSpaceName stays empty.
            SynergyPopup popup = PopupManager.Instance.CallInputPopupWithParent("Duplicate space", _existingSpaceDataEntry.FileInfo.GetDisplayTitle() + " Copy", (input) => newSpaceName = input, PopupManager.MessageType.PROMPT_COPY_PROJECT, buttons, parent);

            // Closing the popup also closes the browser frame, unless onFrameClosed has nulled
            // this delegate first.
            PopupCloseDelegate closeDelegate = () => sessionBrowser._browserFrame.CloseUI();
            // Declared before assignment so that both the popup-close lambda and the handler
            // itself capture the same variable and can unsubscribe it.
            Action onFrameClosed = null;
            popup.OnPopupClose += (_) =>
            {
                closeDelegate?.Invoke();
                // Unsubscribes the frame handler so a later frame close does not try to close this
                // popup again.
                sessionBrowser._browserFrame.OnUiClosed -= onFrameClosed;
            };

            // If the frame closes first, the handler unsubscribes itself and nulls closeDelegate
            // before closing the popup, so the popup's close handler does not call CloseUI on the
            // already-closing frame.
            onFrameClosed = () =>
            {
                sessionBrowser._browserFrame.OnUiClosed -= onFrameClosed;
                // Uses Unity's null comparison, so it is skipped once the popup object has been
                // destroyed.
                if (popup != null)
                {
                    closeDelegate = null;
                    popup.ClosePopup();
                }
            };
            sessionBrowser._browserFrame.OnUiClosed += onFrameClosed;
        }
        
        /// <summary>
        /// Same popup and frame-close pairing as OnDuplicateClick, but with a confirmation message
        /// instead of text input; only the Delete button calls DeleteSpaceEntry.
        /// </summary>
        private void OnDeleteClick()
        {
            // No callback function needed for cancel button to function properly
            List<PopupButton> buttons = new List<PopupButton>
            {
                new PopupButton("Cancel"),
                new PopupButton("Delete", () => _spaceListState.CallbackHandler.DeleteSpaceEntry(_existingSpaceDataEntry.FileInfo), StylableButton.ColorTheme.Magenta),
            };

            SessionBrowser sessionBrowser = GameObject.FindObjectOfType<SessionBrowser>();
            sessionBrowser._browserFrame._invisibleCloseBtn.gameObject.SetActive(true);
            
            Transform parent = sessionBrowser._browserFrame.transform;
            RequestPopupSettings settings = new RequestPopupSettings()
            {
                Header = "Delete space?",
                Message = "Delete " + _existingSpaceDataEntry.FileInfo.GetDisplayTitle() + "?",
                MessageType = PopupManager.MessageType.BLOCKING_DELETE_PROJECT,
                ParentTransform = parent,
                Buttons = buttons,
            };

            SynergyPopup popup = PopupManager.Instance.CallRequestPopup(settings);

            // As in OnDuplicateClick, popup close closes the frame, and a frame close first
            // cancels that before closing the popup.
            PopupCloseDelegate closeDelegate = () => sessionBrowser._browserFrame.CloseUI();
            Action onFrameClosed = null;
            popup.OnPopupClose += (_) =>
            {
                closeDelegate?.Invoke();
                sessionBrowser._browserFrame.OnUiClosed -= onFrameClosed;
            };

            onFrameClosed = () =>
            {
                sessionBrowser._browserFrame.OnUiClosed -= onFrameClosed;
                if (popup != null)
                {
                    closeDelegate = null;
                    popup.ClosePopup();
                }
            };
            sessionBrowser._browserFrame.OnUiClosed += onFrameClosed;
        }

        /// <summary>
        /// Highlights search terms in files as found by provider.
        /// </summary>
        /// <param name="searchWords"></param>
        public override void HighlightSearchTerms(string[] searchWords)
        {
            // Runs the base highlighting first, then marks the matching words in both the title
            // and the description texts.
            base.HighlightSearchTerms(searchWords);
            // Highlight title and description
            HighlightWordsInTMP(_spaceName, searchWords);
            HighlightWordsInTMP(_description, searchWords);
        }

        /// <summary>
        /// Guarded by _isFeatured so repeated clicks send only one feature request until
        /// AssignValues resets the flag from the tags.
        /// </summary>
        private void SetSpaceAsFavoriteClicked()
        {
            if (!_isFeatured)
            {
                _isFeatured = true;
                _favoriteAction.Invoke(_existingSpaceDataEntry.FileInfo);
            }
        }
        
        /// <summary>
        /// Mirror of SetSpaceAsFavoriteClicked, guarded so repeated clicks send only one unfeature
        /// request.
        /// </summary>
        private void UnfavoriteSpaceClicked()
        {
            if (_isFeatured)
            {
                _isFeatured = false;
                _unFavoriteAction.Invoke(_existingSpaceDataEntry.FileInfo);
            }
        }
    }
}
