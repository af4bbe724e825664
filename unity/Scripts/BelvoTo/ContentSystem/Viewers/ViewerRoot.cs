using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelvoTo.InternalBackend;
using UnityEngine;

namespace BelvoTo.ContentSystem.Viewers
{
    /// <summary>
    /// The root of a viewer in the space: it holds the viewer's setup (its content, place and
    /// locks), the viewer that shows the content and the viewer's menu, loads the content, and tells
    /// those who listen when it is loaded, shown, locked or gone.
    /// </summary>
    public class ViewerRoot : MonoBehaviour, IContentViewer
    {
        [SerializeField] private GameObject _uiRoot;
        [SerializeField] private Transform _contentParent;

        public GameObject UIRoot => _uiRoot != null ? _uiRoot : gameObject;
        public ContentViewerSetup ContentViewerSetup { get; set; }
        public IViewer Viewer { get; private set; }
        public ContentType MediaType { get; private set; }
        public string UniqueID => ContentViewerSetup?.UniqueId;
        public FormattedDisplayState FormattedDisplayState { get; } = new FormattedDisplayState();
        public bool IsLocked { get; private set; }
        public bool IsEnvironmentLocked => ContentViewerSetup?.EnvironmentLocked ?? false;
        public bool ContentShown { get; private set; }
        /// <summary>Whether the handles around the content are shown.</summary>
        public bool BoundsVisible { get; private set; }

        public event Action<bool> OnLockChanged;
        public event Action<IContentViewer> OnDestroyed;
        public event Action<ContentType> OnMediaLoadingStarting;
        public event Action<ContentType> OnMediaContentLoaded;
        public event Action<ContentType, string, SynergyHttpError> OnMediaLoadError;
        public event Action<bool> OnContentShow;
        public event Action OnShowModelLayerUi;

        /// <summary>
        /// Places the viewer as its setup says and sets its content viewer up with the setup's first
        /// content; the content loads after.
        /// </summary>
        public SynergyHttpError Setup(ContentViewerSetup setup, ContentViewerBase viewer)
        {
            ContentViewerSetup = setup;
            MediaType = setup.GetContentType();
            Viewer = viewer;
            IsLocked = setup.LockedState;
            ResetTransform();
            FormattedDisplayState.FormattedDisplayName.Set(setup.Title);
            SynergyHttpError error = null;
            viewer?.Setup(_contentParent != null ? _contentParent : transform, this, setup.ContentSetups.Count > 0 ? setup.ContentSetups[0] : null, out error);
            return error;
        }

        /// <summary>Loads the content: true when it is shown.</summary>
        public async Task<bool> LoadContentAsync()
        {
            OnMediaLoadingStarting?.Invoke(MediaType);
            (bool, SynergyHttpError) result;
            try
            {
                result = Viewer is ContentViewerBase viewer ? await viewer.LoadContentAsync() : (true, null);
            }
            catch (Exception e)
            {
                result = (false, new SynergyHttpError(InternalBackend.Analytics.SynergyErrorStatus.ExceptionInCallBack, e.Message));
            }
            if (!result.Item1)
            {
                var message = result.Item2?.ErrorText ?? "The content could not be loaded";
                Debug.LogWarning($"[ViewerRoot] {name}: {message}");
                OnMediaLoadError?.Invoke(MediaType, message, result.Item2);
                return false;
            }
            ContentShown = true;
            OnContentShow?.Invoke(true);
            OnMediaContentLoaded?.Invoke(MediaType);
            return true;
        }

        /// <summary>Locks the viewer in place (or unlocks it); the setup keeps it.</summary>
        public void SetToggleLock(bool locked, bool keepInSetup = true)
        {
            if (IsLocked == locked)
            {
                return;
            }
            IsLocked = locked;
            if (keepInSetup && ContentViewerSetup != null)
            {
                ContentViewerSetup.LockedState = locked;
            }
            OnLockChanged?.Invoke(locked);
        }

        public void LockViewer(bool locked) => SetToggleLock(locked);

        /// <summary>Back to where the setup places it.</summary>
        public void ResetTransform()
        {
            if (ContentViewerSetup == null)
            {
                return;
            }
            transform.localPosition = ContentViewerSetup.Position;
            transform.localRotation = Quaternion.Euler(ContentViewerSetup.Rotation);
            transform.localScale = ContentViewerSetup.Scale == Vector3.zero ? Vector3.one : ContentViewerSetup.Scale;
        }

        public List<ContentSetup> GetContentSetups() => ContentViewerSetup?.ContentSetups ?? new List<ContentSetup>();

        public ContentType GetContentType() => MediaType;

        public ContentViewerSetup GetContentViewerSetup() => ContentViewerSetup;

        /// <summary>The setup as the viewer stands now: the viewer's own settings, its place and its locks.</summary>
        public ContentViewerSetup GenerateSetupBasedOnInputFields()
        {
            var setup = (Viewer as ContentViewerBase)?.GetSpecificContentViewerSetup() ?? ContentViewerSetup;
            if (setup == null)
            {
                return null;
            }
            if (setup != ContentViewerSetup && ContentViewerSetup != null)
            {
                setup.UniqueId = ContentViewerSetup.UniqueId;
                setup.Title = ContentViewerSetup.Title;
                setup.ContentSetups = ContentViewerSetup.ContentSetups;
                setup.EnvironmentLocked = ContentViewerSetup.EnvironmentLocked;
            }
            setup.Position = transform.localPosition;
            setup.Rotation = transform.localRotation.eulerAngles;
            setup.Scale = transform.localScale;
            setup.LockedState = IsLocked;
            return setup;
        }

        public Transform GetTransform() => Viewer is Component component ? component.transform : transform;

        /// <summary>Takes the viewer out of its space and the scene.</summary>
        public void DestroyViewer(bool removeForAll = true)
        {
            ContentSpaceManager.SafeInstance?.ActiveContentSpace?.RemoveViewer(this);
            OnDestroyed?.Invoke(this);
            Destroy(gameObject);
        }

        public void BoundsVisibilityUpdated(bool visible)
        {
            BoundsVisible = visible;
        }

        /// <summary>Takes away what was drawn on the content.</summary>
        public void ClearDrawings()
        {
            foreach (var drawing in GetComponentsInChildren<LineRenderer>(true))
            {
                Destroy(drawing.gameObject);
            }
        }

        /// <summary>Shows the content's description panel, where it has one.</summary>
        public void ShowInfoPanel()
        {
            var info = UIRoot.transform.Find("InfoPanel");
            if (info != null)
            {
                info.gameObject.SetActive(!info.gameObject.activeSelf);
            }
        }

        public void ShowModelLayerUi()
        {
            OnShowModelLayerUi?.Invoke();
        }
    }
}
