/*
 * Base for the procedure menus: it resolves shared app state singletons, saves whether the
 * advanced section was last expanded, and resizes the menu panel to fit that section. Open
 * activates the object, which runs OnEnable to wire the advanced button and collapse a leftover
 * expanded section, then expands it again if PlayerPrefs says so. Subclasses supply the
 * PlayerPrefs key and a launch-button refresh that runs after every toggle. It also offers sprite
 * cleanup and a per-user folder for local procedure files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem;

namespace Pelberia.Common.Procedures
{
    public abstract class ProcedureMenuController : MonoBehaviour
    {
        [SerializeField]
        protected RectTransform _menuPanel;

        [Header("Advanced Settings")] 
        [SerializeField] 
        protected Button _advancedSectionButton;
        [SerializeField]
        private float _advancedHeight = 400;
        [SerializeField]
        private GameObject _advancedButtonCollapsedIcon;
        [SerializeField]
        private GameObject _advancedButtonExpandedIcon;
        [SerializeField]
        private TextMeshProUGUI _advancedSectionButtonText;
        [SerializeField]
        private GameObject _advancedSectionObject;

        protected SynergySessionState _sessionState;
        protected ProcedureManagerState _procedureManagerState;
        protected SpaceListState _spaceListState;
        protected ContentSpaceManagerState _contentSpaceState;
        protected SynergyUserState _userState;
        
        private string _advancedSectionButtonDefaultText;
        
        /// <summary>
        /// activeInHierarchy is also false while this menu itself is inactive, so the section reads
        /// as collapsed then, even if its own object is active.
        /// </summary>
        protected bool _isAdvancedExpanded => _advancedSectionObject.activeInHierarchy;

        /// <summary>
        /// Because this is async void, the awaited states are fetched one after another, and each
        /// field stays null until its await or WaitForSingleton callback has run, so code that
        /// reads these fields early may find null.
        /// </summary>
        protected virtual async void Awake()
        {
            _spaceListState = await SynergyStateManager.GetSingletonAsync<SpaceListState>(this);
            SynergyStateManager.WaitForSingleton<SynergySessionState>(this, () => { _sessionState = SynergyStateManager.GetSingleton<SynergySessionState>(false); });
            SynergyStateManager.WaitForSingleton<ProcedureManagerState>(this, () => { _procedureManagerState = SynergyStateManager.GetSingleton<ProcedureManagerState>(false); });
            _contentSpaceState = await SynergyStateManager.GetSingletonAsync<ContentSpaceManagerState>(this);
            _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
        }
        
        protected static void CleanupOldSprites(List<Sprite> spritesToCleanup)
        {
            foreach (Sprite sprite in spritesToCleanup)
            {
                // Null entries, including already destroyed sprites, are skipped.
                if (sprite == null)
                {
                    continue;
                }

                Texture2D texture = sprite.texture;
                if (texture != null)
                {
                    // Both the texture and the sprite are destroyed, so sprites passed here must
                    // own their textures rather than share them.
                    Destroy(texture);
                }
                
                Destroy(sprite);
            }
            
            spritesToCleanup.Clear();
        }
        
        protected virtual void OnEnable()
        {
            // The label is captured only while the stored text is empty, normally on the first
            // enable before any expansion, so the underlined text is never taken as the default.
            if(string.IsNullOrEmpty(_advancedSectionButtonDefaultText))
            {
                _advancedSectionButtonDefaultText = _advancedSectionButtonText.text;
            }
            
            _advancedSectionButton.onClick.AddListener(OnAdvancedButtonClicked);
            if (_isAdvancedExpanded)
            {
                // Collapsing on enable keeps the panel height in step, because every call to
                // SetAdvancedSectionExpanded flips the state, so each added height is later taken
                // off again.
                SetAdvancedSectionExpanded(false);
            }    
        }
        
        protected virtual void OnDisable()
        {
            _advancedSectionButton.onClick.RemoveListener(OnAdvancedButtonClicked);
        }
        
        public static String DefaultLocalPath
        {
            get
            {
                // Each read builds the path from the user profile folder and creates the folder
                // when it is missing; a failure is only logged, and the path is still returned.
                var dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Procedures");
                dataPath = dataPath.Replace('/', Path.DirectorySeparatorChar);

                try
                {
                    if (!Directory.Exists(dataPath))
                    {
                        Directory.CreateDirectory(dataPath);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }

                return dataPath;
            }
        }

        private void OnDestroy()
        {
            SynergyStateManager.ClearAllSubscriptions(this);
        }

        public virtual void Open(ProcedureBuilderMenu procedureBuilderMenu)
        {
            gameObject.SetActive(true);

            // This runs after SetActive, so OnEnable has already collapsed the section; toggling
            // here expands it again when the saved flag is set.
            if (AdvancedSettingShouldStartOpen())
            {
                OnAdvancedButtonClicked();
            }
        }

        public virtual void Close()
        {
            gameObject.SetActive(false);
        }
        
        protected abstract void UpdateLaunchButtonState();
        
        protected abstract string GetAdvancedSettingStartOpenKey();

        #region Advanced
   
        private void OnAdvancedButtonClicked()
        {
            SetAdvancedSectionExpanded(!_isAdvancedExpanded);

            UpdateLaunchButtonState();
            
            SetAdvancedSettingStartState(_isAdvancedExpanded);
        }

        private void SetAdvancedSectionExpanded(bool expanded)
        {
            _advancedSectionObject.SetActive(expanded);
            _advancedButtonCollapsedIcon.SetActive(!expanded);
            _advancedButtonExpandedIcon.SetActive(expanded);
            
            _advancedSectionButtonText.text = expanded ? $"<u>{_advancedSectionButtonDefaultText}</u>" : _advancedSectionButtonDefaultText;

            // For example, a 600-unit panel with _advancedHeight 400 grows to 1000 when expanded
            // and returns to 600 when collapsed.
            float newHeight = expanded
                ? _menuPanel.rect.height + _advancedHeight
                : _menuPanel.rect.height - _advancedHeight;

            _menuPanel.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);
        }

        private bool AdvancedSettingShouldStartOpen()
        {
            // A missing key reads as 0, so the section starts collapsed until the user first
            // expands it.
            return PlayerPrefs.GetInt(GetAdvancedSettingStartOpenKey(), 0) > 0;
        }

        private void SetAdvancedSettingStartState(bool shouldStartOpen)
        {
            PlayerPrefs.SetInt(GetAdvancedSettingStartOpenKey(), shouldStartOpen ? 1 : 0);
        }

        #endregion Advanced
    }
}
