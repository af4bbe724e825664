/*
 * Base behaviour for a list window that can be shown and hidden. Awake wires the close and
 * backdrop buttons, moves a right-anchored transform clear of the screen's safe-area inset, and
 * subscribes to content-space unloading and to the anchor alignment state, both of which can hide
 * the window. ShowWindow activates the object and then runs SetupList, which by default calls
 * PopulateList. HideWindow deactivates the object and then runs ClearList. PopulateList and
 * ClearList both end in RebuildLayout. Subclasses override these hooks, and Initialize must run
 * before anything reads ReferenceManager or MultiplayerStateManager.
 */
using Pelberia.Common.Multiplayer;
using Pelberia.Common.Setup;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.Utilities;

namespace Pelberia.Common.ContentSystem
{
    public abstract class AbstractListWindow : MonoBehaviour
    {
        [Header("Settings")]
        public ListWindowGroup WindowGroup = ListWindowGroup.RightFloatingWindow;

        public bool AllowMultipleWindowsVisibleInGroup = true;
        
        //References
        [Header("References")]
        [SerializeField] protected Button BackdropDismissButton;
        /// <summary>
        /// Awake uses CloseButton without a null check, unlike BackdropDismissButton, so it must be
        /// assigned.
        /// </summary>
        [SerializeField] protected Button CloseButton;
        /// <summary>
        /// Awake moves this transform only when its minimum anchor x is at least 1, which means it
        /// is pinned to the right edge.
        /// </summary>
        [SerializeField] protected RectTransform IosNotchMoveTransform;
        [SerializeField] protected Transform ListParent;

        //Prefabs
        [Header("Prefabs")]
        [SerializeField] protected GameObject ListEntryPrefab;
        [SerializeField] private SectionListEntry _sectionEntryPrefab;
        protected AnchorAlignmentState AlignmentState;

        // Shouldn't really need the entire scriptReference, however other window
        // scripts may require this until there is a better structure.
        protected CommonSetupScript ReferenceManager { get; private set; }
        protected MultiplayerStateManager MultiplayerStateManager { get; private set; }

        public enum ListWindowGroup
        {
            ContentSpawner,
            RightFloatingWindow,
            Other
        }

        /// <summary>
        /// This is async void, so the code after the await runs later than Awake itself.
        /// AlignmentState stays null, and the alignment subscription is missing, until the
        /// singleton lookup completes.
        /// </summary>
        protected virtual async void Awake()
        {
            CloseButton.onClick.AddListener(OnCloseButtonClicked);
            if (BackdropDismissButton != null)
            {
                BackdropDismissButton.onClick.AddListener(OnCloseButtonClicked);
            }
            
            if (IosNotchMoveTransform.anchorMin.x >= 1)
            {
                // Shifts the transform left by the safe area's left offset. For example, an
                // anchored x of -10 with safeArea.x of 44 becomes -54.
                IosNotchMoveTransform.anchoredPosition -= new Vector2(Screen.safeArea.x, 0);

                if (SystemInfo.deviceModel.ToLower().StartsWith("iphone"))
                {
                    // On iPhones the height shrinks to 70 percent and the width is kept, so a
                    // sizeDelta.y of 200 becomes 140.
                    IosNotchMoveTransform.sizeDelta = new Vector2(IosNotchMoveTransform.sizeDelta.x,
                        IosNotchMoveTransform.sizeDelta.y * 0.7f);
                }
            }
            
            MonoSingleton<ContentSpaceManager>.Instance.ContentSpaceUnloading += OnContentSpaceShutdown;
            AlignmentState = await SynergyStateManager.GetSingletonAsync<AnchorAlignmentState>(this);
            
            // Listen for state changes
            SynergyStateManager.Subscribe<AbstractListWindow>(
                this,
                AlignmentStateChange,
                AlignmentState.AlignmentState
            );
        }

        protected virtual void OnEnable()
        {
            // Each activation schedules a relayout, including the relayouts that RebuildLayout
            // skipped while the window was inactive.
            RebuildLayout(); 
        }

        protected virtual void OnDestroy()
        {
            // The handler is removed only when a ContentSpaceManager instance still exists.
            if (MonoSingleton<ContentSpaceManager>.SafeInstance != null)
            {
                MonoSingleton<ContentSpaceManager>.Instance.ContentSpaceUnloading -= OnContentSpaceShutdown;
            }
            SynergyStateManager.ClearAllSubscriptions<AbstractListWindow>(this);
            // In this base class, hiding also clears the list, so destroyed windows release their
            // entries.
            HideWindow();
        }

        private void AlignmentStateChange()
        {
            // Only the AnchorRootDeactivated value hides the window; any other alignment change
            // leaves it as it is.
            if (AlignmentState.AlignmentState.Value == AnchorAlignmentState.EAlignmentState.AnchorRootDeactivated)
            {
                HideWindow();
            }
        }

        public virtual void Initialize(CommonSetupScript referenceManager)
        {
            ReferenceManager = referenceManager;
            MultiplayerStateManager = referenceManager.MultiplayerStateManager;
        }

        public virtual void ShowWindow()
        {
            gameObject.SetActive(true);
            SetupList();
        }

        public virtual void HideWindow()
        {
            gameObject.SetActive(false);
            ClearList();
        }

        protected SectionListEntry AddSection()
        {
            // Each new section is instantiated under ListParent, after the existing children.
            return Instantiate(_sectionEntryPrefab, ListParent);
        }

        protected SectionListEntry AddSection(string title, Sprite icon = null)
        {
            SectionListEntry sectionListEntry = AddSection();

            sectionListEntry.SetTitle(title);
            
            // A null icon leaves the prefab's own icon in place.
            if (icon != null)
            {
                sectionListEntry.SetIcon(icon);
            }

            return sectionListEntry;
        }

        private void RebuildLayout()
        {
            // Unity cannot start a coroutine on an inactive GameObject, so a hidden window skips
            // this step and OnEnable runs it again when the window is shown.
            if (!gameObject.activeSelf)
            {
                return;
            }

            StartCoroutine(CoroutineRunner.RunAtEndOfNextFrame(() =>
            {
                // The fitter is disabled in one end-of-frame callback and re-enabled in the next,
                // which forces it to recompute the list parent's size after entries were added or
                // removed.
                ContentSizeFitter contentSizeFitter = ListParent.GetComponent<ContentSizeFitter>();

                contentSizeFitter.enabled = false;
                
                StartCoroutine(CoroutineRunner.RunAtEndOfNextFrame(() =>
                {
                    contentSizeFitter.enabled = true;
                }));
            }));
        }

        protected virtual void OnContentSpaceShutdown(ContentSpace contentSpace)
        {
            HideWindow();
        }

        /// <summary>
        /// ShowWindow calls this on every show, so overrides must handle being called repeatedly.
        /// </summary>
        protected virtual void SetupList()
        {
            PopulateList();
        }

        protected virtual void PopulateList()
        {
            RebuildLayout();
        }

        protected virtual void ClearList()
        {
            RebuildLayout();
        }

        protected virtual void OnCloseButtonClicked()
        {
            HideWindow();
        }
    }
}
