/*
 * Reacts to content space lifecycle events. On activation it resets the tag selection, sets up the
 * popup system and clears the load-failure flag. On deactivation it clears popups unless the last
 * load failed. Handlers are attached in Start and detached in OnDestroy only while the content
 * space manager still exists.
 */
using Synergy.Modules.PopupSystem;
using BelvoTo.ContentSystem;
using BelvoTo.Utilities;

namespace Pelberia.Common.Setup
{
    /// <summary>
    /// Used to set up content space related settings
    /// </summary>
    public class ContentSpaceSetupManager : MonoSingleton<ContentSpaceSetupManager>
    {
        private ContentSpaceManager _contentSpaceManager;

        /// <summary>
        /// Set by a load failure and cleared by the next activation, so a deactivation that follows
        /// a failed load leaves the popups in place.
        /// </summary>
        private bool _loadingFailed;

        private void Start()
        {
            MonoSingleton<ContentSpaceManager>.Instance.OnContentSpaceActivatedEvent += OnContentSpaceActivated;
            MonoSingleton<ContentSpaceManager>.Instance.OnContentSpaceDeactivatedEvent += OnContentSpaceDeactivated;
            _contentSpaceManager = MonoSingleton<ContentSpaceManager>.Instance;
            _contentSpaceManager.ContentSpaceLoadFailed += ContentSpaceLoadFailed;
        }

        private void ContentSpaceLoadFailed(ContentSpaceManager.ContentSpaceLoadFailedReason reason, string title, string message)
        {
            _loadingFailed = true;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            if (MonoSingleton<ContentSpaceManager>.SafeInstance != null)
            {
                MonoSingleton<ContentSpaceManager>.SafeInstance.OnContentSpaceActivatedEvent -= OnContentSpaceActivated;
                MonoSingleton<ContentSpaceManager>.SafeInstance.OnContentSpaceDeactivatedEvent -= OnContentSpaceDeactivated;
                MonoSingleton<ContentSpaceManager>.SafeInstance.ContentSpaceLoadFailed -= ContentSpaceLoadFailed;
            }
        }

        private void OnContentSpaceActivated()
        {
            MonoSingleton<ContentSpaceManager>.Instance.ContentSystemManager.TagCollection.ResetSelection();

            MonoSingleton<PopupManager>.Instance.SetupPopupSystem();

            _loadingFailed = false;
        }

        private void OnContentSpaceDeactivated()
        {
            if (!_loadingFailed)
            {
                MonoSingleton<PopupManager>.Instance.ClearPopups();
            }
        }
    }

}
