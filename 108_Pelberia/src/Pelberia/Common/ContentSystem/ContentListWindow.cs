/*
 * Lists the active content space's permanent viewers in the window, grouped into sections by
 * content type, with an optional Environment section holding volume and spatial falloff controls.
 * The list is built once by SetupList and then kept current by the content space's viewer-added
 * and viewer-destroyed events. Each of those events rebuilds the type-sorted viewer dictionary and
 * adds only the entries missing from _entriesDict. When a viewer's environment lock changes, its
 * row position and title are queued. A later-added viewer with the same title then receives that
 * ID and is moved back to the queued position. The window's buttons also lock or unlock every
 * viewer, with a popup reporting the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.Audio.Scripts;
using Photon.Pun;
using Pelberia.Common.Setup;
using Synergy.Modules.PopupSystem;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.Utilities;

namespace Pelberia.Common.ContentSystem
{
    public class ContentListWindow : AbstractListWindow
    {
        [SerializeField] private List<ContentType> AllowedTypes = new List<ContentType>();

        /// <summary>
        /// Section titles by content type; types not listed here fall back to the enum name in
        /// SetupHeader.
        /// </summary>
        private readonly Dictionary<ContentType, string> _displayNames = new Dictionary<ContentType, string>
        {
            { ContentType.Model, "Models" },
            { ContentType.PDF, "Documents" },
            { ContentType.Video, "Videos" },
            { ContentType.Image, "Images" },
            { ContentType.WebBrowser, "Web browsers" },
            { ContentType.Note, "Notes" },
            { ContentType.Sketch, "Drawings" },
            { ContentType.Procedure, "Procedures" },
            { ContentType.IoTDashboard, "IoT Dashboards" },
            { ContentType.Portal, "Portals"},
            { ContentType.Whiteboard, "Portals"}
        };

        [Header("Prefabs")] [SerializeField] private ContentListObjectEntry _objectEntryPrefab;

        [SerializeField] private ContentListEnvironmentVolumeEntry _environmentVolumeEntryPrefab;
        [SerializeField] private ContentListEnvironmentSpatialFalloffEntry _environmentSpatialFalloffEntryPrefab;

        [Header("Buttons")]
        [SerializeField] private Button _lockAllContentBtn;
        [SerializeField] private Button _unlockAllContentBtn;
        
        [Header("Setup")] [SerializeField] private Sprite _lockAllIcon;
        [SerializeField] private Sprite _unKockAllIcon;

        [Header("Category Icons")]
        [SerializeField] private Sprite _volumeControlSprite;
        [SerializeField] private List<IconTypePair> _iconList;

        /// <summary>
        /// Environment rows use fixed keys in _entriesDict. The section header key also gets the
        /// "_header" suffix, as content-type headers do.
        /// </summary>
        private const string EnvironmentSectionEntryKey = "_environmentEntriesKey";
        private const string EnvironmentVolumeEntryKey = "_environmentVolumeEntryKey";
        private const string EnvironmentSpatialFalloffEntryKey = "_environmentSpatialFalloffEntryKey";

        /// <summary>
        /// Rebuilt from scratch by BuildTypeSortedDict; maps each content type to its viewers
        /// sorted by display title.
        /// </summary>
        private readonly Dictionary<ContentType, List<IContentViewer>> _typeSortedDict =
            new Dictionary<ContentType, List<IContentViewer>>();
        /// <summary>
        /// Every row currently in the list, keyed by viewer UniqueID or by a "&lt;type&gt;_header"
        /// string, so that PopulateList can skip rows that already exist.
        /// </summary>
        private readonly Dictionary<string, AbstractListEntry> _entriesDict = new Dictionary<string, AbstractListEntry>();

        /// <summary>
        /// Pending re-orderings from environment lock changes, consumed in FIFO order by the
        /// dequeue methods.
        /// </summary>
        private readonly Queue<ContentListSortItem> _sortItemQueue = new Queue<ContentListSortItem>();

        private ContentSpaceManager _contentSpaceManager;
        private ContentSpace _activeContentSpace;
        private Coroutine _dequeueCoroutine;
        /// <summary>
        /// Set after the first SetupList and reset on content-space shutdown, so later ShowWindow
        /// calls reuse the existing list.
        /// </summary>
        private bool _hasBeenSetup;

        private SynergyPopup _popup;

        public override void Initialize(CommonSetupScript referenceManager)
        {
            base.Initialize(referenceManager);
            _contentSpaceManager = referenceManager.ContentSpaceManager;
        }

        /// <summary>
        /// Unlike the base class, hiding does not clear the list, so rows survive while the window
        /// is hidden and keep updating through the content-space events.
        /// </summary>
        public override void HideWindow()
        {
            gameObject.SetActive(false);
        }

        protected override void SetupList()
        {
            if (_hasBeenSetup)
            {
                return;
            }

            _activeContentSpace = _contentSpaceManager.ActiveContentSpace;
            // Removing each handler before adding it prevents duplicate event handlers when setup
            // runs again on the same content space.
            _activeContentSpace.OnContentViewerAdded -= NewViewerAdded;
            _activeContentSpace.OnContentViewerAdded += NewViewerAdded;

            _activeContentSpace.OnContentViewerDestroyed -= ContentViewerDestroyed;
            _activeContentSpace.OnContentViewerDestroyed += ContentViewerDestroyed;
            
            // These listeners are removed before being added, so a setup after a shutdown leaves
            // one handler per button.
            _lockAllContentBtn.onClick.RemoveListener(LockAllViewers);
            _lockAllContentBtn.onClick.AddListener(LockAllViewers);
            _unlockAllContentBtn.onClick.RemoveListener(UnlockAllViewers);
            _unlockAllContentBtn.onClick.AddListener(UnlockAllViewers);

            // Clearing before populating discards rows left from an earlier content space.
            ClearList();
            PopulateList();

            _hasBeenSetup = true;
        }
        
        protected override void OnContentSpaceShutdown(ContentSpace contentSpace)
        {
            // Handlers are removed only from the space this window subscribed to; the state is
            // reset for any unloading space.
            if (_activeContentSpace == contentSpace)
            {
                _activeContentSpace.OnContentViewerAdded -= NewViewerAdded;
                _activeContentSpace.OnContentViewerDestroyed -= ContentViewerDestroyed;
            }

            _activeContentSpace = null;
            _hasBeenSetup = false;
            ClearList();

            base.OnContentSpaceShutdown(contentSpace);
        }


        protected override void PopulateList()
        {
            // The type dictionary is rebuilt first because the rows below are added only for
            // viewers that appear in it.
            BuildTypeSortedDict();
            AddEffectsVolumeEntry();
            AddSpatialFalloffEntry();

            // Sections are created in AllowedTypes order, and viewers of types missing from
            // AllowedTypes get no rows. For example, ContentType.Model uses the header key
            // "Model_header".
            foreach (ContentType contentType in AllowedTypes)
            {
                if (!_typeSortedDict.ContainsKey(contentType))
                {
                    continue;
                }

                string headerTitle = contentType + "_header";

                if (!_entriesDict.ContainsKey(headerTitle))
                {
                    SectionListEntry headerEntry = AddSection();
                    SetupHeader(headerEntry, contentType);
                    _entriesDict.Add(headerTitle, headerEntry);
                }

                SectionListEntry sectionEntry = _entriesDict[headerTitle] as SectionListEntry;

                foreach (IContentViewer curViewer in _typeSortedDict[contentType])
                {
                    // Existing rows are kept, so repeated calls only append rows for newly present
                    // viewers.
                    if (!_entriesDict.ContainsKey(curViewer.UniqueID))
                    {
                        ContentListObjectEntry sectionTitle = sectionEntry.AddChild(_objectEntryPrefab);
                        sectionTitle.SetupListEntry(curViewer, MultiplayerStateManager);
                        sectionTitle.OnEnvironmentLock += OnEnvironmentLockChange;
                        _entriesDict.Add(curViewer.UniqueID, sectionTitle);
                    }
                }
            }

            base.PopulateList();
        }

        private void AddEffectsVolumeEntry()
        {
            // The volume row appears only when the environment has audio sources. Once created, it
            // stays until the list is cleared.
            if (!MonoSingleton<EnvironmentSettingsManager>.Instance.HasAudioSources())
            {
                return;
            }

            var environmentSection = EnsureEnvironmentSection();

            if (_entriesDict.ContainsKey(EnvironmentVolumeEntryKey))
            {
                return;
            }

            var listEntry = environmentSection.AddChild(_environmentVolumeEntryPrefab);
            listEntry.SetupListEntry();
            _entriesDict.Add(EnvironmentVolumeEntryKey, listEntry);
        }

        private void AddSpatialFalloffEntry()
        {
            // A null manager or a null active space counts as physical, so the falloff row is
            // added only for a known non-physical space.
            if (_contentSpaceManager?.ActiveContentSpace?.IsPhysicalSpace ?? true)
            {
                return;
            }

            var environmentSection = EnsureEnvironmentSection();

            if (_entriesDict.ContainsKey(EnvironmentSpatialFalloffEntryKey))
            {
                return;
            }

            var listEntry = environmentSection.AddChild(_environmentSpatialFalloffEntryPrefab);
            listEntry.SetupListEntry();
            _entriesDict.Add(EnvironmentSpatialFalloffEntryKey, listEntry);
        }

        private SectionListEntry EnsureEnvironmentSection()
        {
            // Both environment rows share one section, created by whichever of them runs first.
            if (_entriesDict.TryGetValue(EnvironmentSectionEntryKey + "_header", out var existing))
            {
                return existing as SectionListEntry;
            }

            SectionListEntry headerEntry = AddSection();
            headerEntry.SetTitle("Environment");
            headerEntry.SetIcon(_volumeControlSprite);
            _entriesDict.Add(EnvironmentSectionEntryKey + "_header", headerEntry);

            return headerEntry;
        }
        
        private void OnEnvironmentLockChange((IContentViewer, ContentViewerSetup) entry)
        {
            EnqueueSortItem(entry);
        }

        private void EnqueueSortItem((IContentViewer, ContentViewerSetup) entry)
        {
            // Captures the entry's current position within its parent together with the setup
            // title. NewUniqueId stays null until a matching viewer is added.
            int oldIndex = _entriesDict[entry.Item1.UniqueID].transform.GetSiblingIndex();
            _sortItemQueue.Enqueue(new ContentListSortItem()
            {
                OldIndex = oldIndex,
                OldTitle = entry.Item2.Title
            });
        }

        private void BuildTypeSortedDict()
        {
            _typeSortedDict.Clear();

            List<IContentViewer> permanentViewers = _activeContentSpace.GetPermanentViewers();

            // With no permanent viewers, the dictionary stays empty, so PopulateList adds no
            // content-type sections.
            if (permanentViewers.Count <= 0)
            {
                return;
            }

            // The sort key reads the first content setup of each viewer, so every permanent viewer
            // needs at least one setup.
            foreach (IContentViewer viewer in permanentViewers.OrderBy(e =>
                e.GetContentSetups().First().File.GetDisplayTitle()).ToList())
            {
                var contentType = viewer.GetContentType();

                if (!_typeSortedDict.ContainsKey(contentType))
                {
                    // The type key is added before the measurement filter, so a type can be
                    // present with an empty list.
                    _typeSortedDict.Add(contentType, new List<IContentViewer>());
                }

                if (contentType == ContentType.Measurement)
                {
                    // A measurement is listed only if it has a MeasurementHandleViewer child whose
                    // link is established.
                    MeasurementHandleViewer handle = viewer.GetTransform()?.GetComponentInChildren<MeasurementHandleViewer>();

                    if (handle != null && handle.HasEstablishedLink())
                    {
                        _typeSortedDict[contentType].Add(viewer);
                    }
                }
                else
                {
                    _typeSortedDict[contentType].Add(viewer);
                }
            }
        }

        protected override void ClearList()
        {
            // Each row is deleted while the keys are being enumerated, and the dictionary is
            // cleared only afterwards, so enumeration is not disturbed.
            foreach (string key in _entriesDict.Keys)
            {
                _entriesDict[key].DeleteListEntry();
            }

            _entriesDict.Clear();
            base.ClearList();
        }

        private void NewViewerAdded(IContentViewer viewer, ViewerCategory category)
        {
            // Only the head of the queue is compared. A queued item whose title never matches
            // stays at the front and receives no ID.
            AddViewerIdToFirstQueueItem(viewer);

            if (!PhotonNetwork.IsMasterClient)
            {
                if (_dequeueCoroutine != null)
                {
                    StopCoroutine(_dequeueCoroutine);
                }
                
                // The coroutine is restarted so that it runs at the end of this frame. By then,
                // the PopulateList call below has already created the new viewer's row, so the
                // dequeue can find it.
                _dequeueCoroutine = StartCoroutine(DequeueSortItemsCoroutine());
            }
            
            PopulateList();
        }

        private void AddViewerIdToFirstQueueItem(IContentViewer viewer)
        {
            if (_sortItemQueue.Count <= 0)
            {
                return;
            }

            ContentListSortItem sortItem = _sortItemQueue.Peek();
            
            // The match uses the first setup's title. A viewer without setups yields a null title,
            // which matches only a queued null title.
            if (viewer.GetContentSetups().FirstOrDefault()?.Title == sortItem.OldTitle)
            {
                sortItem.NewUniqueId = viewer.UniqueID;
            }
        }

        private void ContentViewerDestroyed(IContentViewer viewer)
        {
            DeleteViewerFromList(viewer);

            if (PhotonNetwork.IsMasterClient)
            {
                if (_dequeueCoroutine != null)
                {
                    StopCoroutine(_dequeueCoroutine);
                }

                //Prevents error when application is being quit.
                if (gameObject == null || !gameObject.activeSelf)
                {
                    DequeueSortItems();
                }
                
                else
                {
                    _dequeueCoroutine = StartCoroutine(DequeueSortItemsCoroutine());
                }
            }

            // Runs after the row is deleted, removing the type's header when no viewer of that
            // type remains in the rebuilt dictionary.
            DeleteHeadlineIfNecessary(viewer.GetContentType());
            PopulateList();
        }

        private void DeleteHeadlineIfNecessary(ContentType contentType)
        {
            BuildTypeSortedDict();

            if (_typeSortedDict.ContainsKey(contentType))
            {
                return;
            }

            string headerTitle = contentType + "_header";
            // The header row is removed through the same path as viewer rows, since both live in
            // _entriesDict.
            DeleteViewerFromList(headerTitle);
        }

        private void DeleteViewerFromList(IContentViewer viewer)
        {
            DeleteViewerFromList(viewer.UniqueID);
        }

        private void DeleteViewerFromList(string uniqueId)
        {
            if (!_entriesDict.ContainsKey(uniqueId))
            {
                return;
            }

            _entriesDict[uniqueId].DeleteListEntry();
            _entriesDict.Remove(uniqueId);
        }

        private void DequeueSortItems()
        {
            while (_sortItemQueue.Count > 0)
            {
                ContentListSortItem sortItem = _sortItemQueue.Dequeue();

                // Items without a matched ID, or whose row is gone, are dropped without moving
                // anything.
                if (sortItem != null && sortItem.NewUniqueId != null &&
                    _entriesDict.TryGetValue(sortItem.NewUniqueId, out AbstractListEntry objectEntry))
                {
                    // Restores the saved position. For example, an item with OldIndex 2 moves the
                    // replacement row to third place among its siblings.
                    objectEntry.transform.SetSiblingIndex(sortItem.OldIndex);
                }
            }

            _dequeueCoroutine = null;
        }
        
        private IEnumerator DequeueSortItemsCoroutine()
        {
            // Waiting for the end of the frame lets rows added later in this frame exist before
            // they are moved.
            yield return new WaitForEndOfFrame();

            while (_sortItemQueue.Count > 0)
            {
                ContentListSortItem sortItem = _sortItemQueue.Dequeue();

                if (sortItem != null && sortItem.NewUniqueId != null &&
                    _entriesDict.TryGetValue(sortItem.NewUniqueId, out AbstractListEntry objectEntry))
                {
                    objectEntry.transform.SetSiblingIndex(sortItem.OldIndex);
                }
            }

            _dequeueCoroutine = null;
        }

        #region UI_Controls

        private void LockAllViewers()
        {
            OnLockAllViewers(true);
        }
        
        private void UnlockAllViewers()
        {
            OnLockAllViewers(false);
        }

        private void OnLockAllViewers(bool doLock)
        {
            ContentSpace contentSpace = MonoSingleton<ContentSpaceManager>.Instance.ActiveContentSpace;

            List<IContentViewer> viewers = new List<IContentViewer>();
            // Works on a copy of the permanent viewer list.
            viewers.AddRange(contentSpace.GetPermanentViewers());

            bool proceduresThere = false;
            
            foreach (IContentViewer viewer in viewers)
            {
                // Don't unlock procedures
                if (!doLock && viewer is ViewerRoot viewerRoot && viewerRoot.MediaType == ContentType.Procedure && viewerRoot.IsLocked)
                {
                    proceduresThere = true;
                    continue;
                }

                // Environment-locked viewers are never changed by these buttons.
                if (viewer.GetContentViewerSetup().EnvironmentLocked)
                {
                    continue;
                }

                viewer.LockViewer(doLock);
            }

            // The conditional suffix applies only to the unlock text. For example, unlocking while
            // a locked procedure exists gives "Unlocked all objects\n(except Procedures)".
            string message = doLock ? "Locked all objects" : "Unlocked all objects" + (proceduresThere ? "\n(except Procedures)" : "");
            Sprite icon = doLock ? _lockAllIcon : _unKockAllIcon;

            // Any previous popup is closed first, so only one lock or unlock popup is shown at a
            // time.
            if (_popup != null)
            {
                _popup.ClosePopup();
            }
            
            _popup = MonoSingleton<PopupManager>.Instance.CallFadePopup(new PopupSettings {Message = message, Sprite = icon});
        }

        #endregion

        private void SetupHeader(SectionListEntry sectionListEntry, ContentType type)
        {
            sectionListEntry.SetTitle(_displayNames.ContainsKey(type) ? _displayNames[type] : type.ToString());

            // Every matching pair sets the icon, so when several pairs share a type, the last one
            // wins.
            foreach (var iconTypePair in _iconList)
            {
                if (iconTypePair.Type == type)
                {
                    sectionListEntry.SetIcon(iconTypePair.Icon);
                }
            }
        }
    }
}
