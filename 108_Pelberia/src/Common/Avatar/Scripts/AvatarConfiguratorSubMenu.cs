/*
 * Builds an avatar customisation panel from a serialized list of categories. For each category it
 * adds a headline under the content parent, then either a row of buttons for backend visuals whose
 * tags match the category, a colour slider, or a row of colour swatches with a button that opens a
 * colour picker. Every control writes its choice into the avatar manager's current settings, and
 * the selection marks are then worked out again by reading those settings back. Initialize caches
 * the avatar manager and the platform and configurator states that every later method uses, and it
 * clears any earlier content first, so it can be called again. After building, the menu subscribes
 * to the configurator's menu type and refreshes every category whenever that type equals its own.
 */
using DG.Tweening;
using Modules.SynergyXR_SynergyAppState;
using Pelberia.Common;
using Pelberia.Common.Multiplayer.Avatars;
using Synergy.SynergyAppState.Avatars;
using Synergy.StateManager;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.InternalBackend;

namespace Common.Avatar.Scripts
{
    public class AvatarConfiguratorSubMenu : MonoBehaviour
    {
        /// <summary>
        /// Compared with the configurator state's MenuType value in OnMenuTypeChanged, so this
        /// submenu refreshes only when its own type becomes current.
        /// </summary>
        [SerializeField] private AvatarMenuType _menuType;
        /// <summary>
        /// Holds headlines and visual containers; CleanSubMenu destroys every child of it.
        /// </summary>
        [SerializeField] private Transform _contentParent;
        [SerializeField] private CanvasGroup _canvasGroup;
        /// <summary>
        /// Category order sets the layout order, and each entry also stores the buttons, visuals
        /// and container made for it, so the entries are state shared by the build, refresh and
        /// cleanup code.
        /// </summary>
        [SerializeField] private List<SubMenuEntry> _menuCategories;

        [Header("2D Prefabs")]
        [SerializeField] private GameObject _subMenuButtonPrefab;
        [SerializeField] private GameObject _sliderSubMenuPrefab;
        [SerializeField] private GameObject _colorPickerPrefab;
        [SerializeField] private GameObject _headlinePrefab;
        [SerializeField] private GameObject _visualsContainerPrefab;

        /// <summary>
        /// These replace the 2D prefabs when the platform state reports IsIphone; there is no
        /// iPhone colour picker prefab, so _colorPickerPrefab is used on every platform.
        /// </summary>
        [Header("iPhone Prefabs")]
        [SerializeField] private GameObject _iPhonesubMenuButtonPrefab;
        [SerializeField] private GameObject _iPhonesliderSubMenuPrefab;
        [SerializeField] private GameObject _iPhoneheadlinePrefab;
        [SerializeField] private GameObject _iPhonevisualsContainerPrefab;
        
        [Header("Custom Icons")]
        [SerializeField] private Sprite _colorPickerIcon;

        private Synergy.SynergyAppState.PlatformState _platformState;
        private AvatarConfiguratorState _configuratorState;
        private bool _initialized;
        private SynergyAvatarManager _avatarManager;
        private AvatarCharacteristicsButton _colorPickerButton;
        private AvatarConfigurationSlider _avatarConfigurationSlider;
        private AvatarColorPicker _colorPicker;
        /// <summary>
        /// Lets RefreshColorPickSelection find the picker button of a category; a null button may
        /// be stored and is then skipped.
        /// </summary>
        private readonly Dictionary<SubMenuEntry, AvatarCharacteristicsButton> _colorPickerButtons = new Dictionary<SubMenuEntry, AvatarCharacteristicsButton>();
        /// <summary>
        /// One slider per setting type; a later slider category with the same setting replaces the
        /// earlier entry.
        /// </summary>
        private readonly Dictionary<AvatarSetting, AvatarConfigurationSlider> _sliders = new Dictionary<AvatarSetting, AvatarConfigurationSlider>();
        /// <summary>
        /// Picker containers are parented to the AvatarConfigurator rather than _contentParent, so
        /// they are tracked here to be destroyed separately.
        /// </summary>
        private readonly List<GameObject> _colorPickerContainers = new List<GameObject>();

        public CanvasGroup SubMenuCanvas => _canvasGroup;
        
        public void Initialize(SynergyAvatarManager avatarManager, List<BackendFileInfo> avatarVisuals)
        {
            _avatarManager = avatarManager;
            _platformState = SynergyStateManager.GetSingleton<Synergy.SynergyAppState.PlatformState>();
            _configuratorState = SynergyStateManager.GetSingleton<AvatarConfiguratorState>();

            // Clean submenu if it gets initialized multiple times
            CleanSubMenu();

            // Go over all categories and create appropriate visuals
            foreach (var menuCategory in _menuCategories)
            {
                InstantiateHeadline(menuCategory);

                switch (menuCategory.Type)
                {
                    case SubMenuEntryType.Buttons:
                        InstantiateMenuButtons(avatarVisuals, menuCategory);
                        break;
                    case SubMenuEntryType.Slider:
                        InstantiateMenuSlider(menuCategory);
                        break;
                    case SubMenuEntryType.ColorPicker:
                        InstantiateColorPicker(menuCategory);
                        break;
                }
            }
            // Subscribed only after all categories are built; CleanSubMenu removes this
            // subscription on the next Initialize or on destroy.
            SynergyStateManager.Subscribe<AvatarConfiguratorSubMenu>(this, OnMenuTypeChanged, _configuratorState.MenuType);
        }
        
        /// <summary>
        /// Removes the category buttons, then the picker containers outside the content, then every
        /// remaining content child such as headlines, containers and sliders, leaving the lookups
        /// empty for a rebuild.
        /// </summary>
        private void CleanSubMenu()
        {
            // Unsubscribe from events
            SynergyStateManager.ClearAllSubscriptions<AvatarConfiguratorSubMenu>(this);
            foreach (SubMenuEntry menuCategory in _menuCategories)
            {
                CleanMenuCategory(menuCategory);
            }

            foreach (GameObject container in _colorPickerContainers)
            {
                if (container != null)
                {
                    Destroy(container);
                }
            }
            _colorPickerContainers.Clear();
            _colorPickerButtons.Clear();
            _sliders.Clear();
            
            // Children are copied first because detaching them while enumerating the transform
            // would change the collection being walked.
            var childObjects = new List<Transform>();
            foreach (Transform child in _contentParent)
            {
                childObjects.Add(child);
            }

            foreach (Transform child in childObjects)
            {
                // Destroy is deferred until the end of the frame, so detaching first removes the
                // old children from the content parent at once, before new content is built in the
                // same frame.
                child.SetParent(null);
                Destroy(child.gameObject);
            }
        }

        private void OnDestroy()
        {
            // Skips cleanup while the application quits.
            if (Synergy.SynergyAppState.PlatformState.IsQuitting)
            {
                return;
            }
            
            CleanSubMenu();
        }

        private void CleanMenuCategory(SubMenuEntry menuCategory)
        {
            DestroyButtonList(ref menuCategory.ColorEntryButtons);
            DestroyButtonList(ref menuCategory.SubMenuButtons);
        }

        private void DestroyButtonList(ref List<AvatarCharacteristicsButton> menuButtons)
        {
            foreach (AvatarCharacteristicsButton button in menuButtons)
            {
                Component component = button;
                component.transform.SetParent(null);
                Destroy(component.gameObject);
            }
            
            menuButtons.Clear();
        }

        /// <summary>
        /// Only Buttons categories are checked, against category.Visuals, which
        /// InstantiateMenuButtons fills, so this is meaningful only after Initialize.
        /// </summary>
        public void ValidateSettings(AvatarSettings settings)
        {
            foreach (SubMenuEntry category in _menuCategories)
            {
                if (category.Type == SubMenuEntryType.Buttons)
                {
                    settings.ValidateAgainstBackendList(category.Visuals, category.SettingType, category.AllowEmptySelection);
                }
            }
        }

        /// <summary>
        /// Builds one swatch button per configured colour in a new container stored on the
        /// category, then adds a picker button after the swatches and marks the entry that matches
        /// the saved colour.
        /// </summary>
        private void InstantiateColorPicker(SubMenuEntry menuCategory)
        {
            var visualsContainerParent = _platformState.IsIphone ? _iPhonevisualsContainerPrefab : _visualsContainerPrefab;
            GameObject visualsContainer = menuCategory.VisualsContainer = Instantiate(visualsContainerParent, _contentParent);
            
            Transform buttonParent = visualsContainer.transform;
            AvatarCharacteristicsButton categoryPickerButton = null;
            AvatarColorPicker categoryPicker = null;
            
            foreach (Color color in menuCategory.ColorPickerColors)
            {
                var buttonPrefab = _platformState.IsIphone ? _iPhonesubMenuButtonPrefab : _subMenuButtonPrefab;
                GameObject buttonContainer = Instantiate(buttonPrefab, buttonParent);
                // A prefab instance without the button component stays in the container but is not
                // tracked in ColorEntryButtons; content cleanup still removes it.
                if (buttonContainer.TryGetComponent(out AvatarCharacteristicsButton newButton))
                {
                    if (menuCategory.CustomSprite != null)
                    {
                        newButton.SetCustomIcon(menuCategory.CustomSprite);
                    }
                    // A set BackgroundColor is applied first and replaced by the swatch colour; IconColor
                    // is then compared against the saved colour when marking selection.
                    if (menuCategory.BackgroundColor != default)
                    {
                        newButton.SetColor(menuCategory.BackgroundColor);
                    }
                    newButton.SetColor(color);

                    // A swatch press saves its colour, mirrors it on the picker button and picker,
                    // and updates the selection marks.
                    newButton.Initialize(() =>
                    {
                        Debug.Log("Pressed Color " + color);
                        _avatarManager.CurrentSettings.SetColor(color, menuCategory.SettingType);
                        // categoryPickerButton and categoryPicker are assigned only after this loop,
                        // and can be null if no AvatarConfigurator is a parent or the picker
                        // prefab lacks the component.
                        if (categoryPickerButton != null)
                        {
                            categoryPickerButton.SetColor(color);
                        }
                        if (categoryPicker != null)
                        {
                            categoryPicker.SetColor(color);
                        }
                        
                        RefreshColorPickSelection(menuCategory);
                    });
                    
                    menuCategory.ColorEntryButtons.Add(newButton);
                }
            }
            
            // These fields hold only the last colour-picker category built; each category's
            // swatches use their own picker.
            _colorPickerButton = categoryPickerButton = AddColorPickerButton(buttonParent, menuCategory, out _colorPicker);
            categoryPicker = _colorPicker;
            // Stored even when null; the lookup in RefreshColorPickSelection then skips the picker
            // button.
            _colorPickerButtons[menuCategory] = categoryPickerButton;

            RefreshColorPickSelection(menuCategory);
        }

        /// <summary>
        /// Marks each swatch whose IconColor equals the saved colour under Unity's Color equality.
        /// The picker button is marked only when its colour matches and no swatch does. Example:
        /// saved red with a red swatch marks only that swatch. A custom orange from the picker
        /// marks only the picker button.
        /// </summary>
        private void RefreshColorPickSelection(SubMenuEntry menuCategory)
        {
            AvatarSetting avatarSetting = menuCategory.SettingType;
            Color selectedColor = _avatarManager.CurrentSettings.GetColor(avatarSetting);
            Debug.Log("avatar col for " + avatarSetting + " : " + selectedColor);
            // Becomes true as soon as any single swatch matches, despite its name.
            bool allEntriesSelected = false;
            foreach (AvatarCharacteristicsButton customButton in menuCategory.ColorEntryButtons)
            {
                bool isSelected = customButton.IconColor == selectedColor; 
                allEntriesSelected |= isSelected;
                customButton.SetSelectIconState(isSelected);
            }

            _colorPickerButtons.TryGetValue(menuCategory, out AvatarCharacteristicsButton pickerButton);
            if (pickerButton != null)
            {
                pickerButton.SetSelectIconState(pickerButton.IconColor == selectedColor && !allEntriesSelected);
            }
        }

        /// <summary>
        /// Returns the new picker button and its picker. It returns null, with colorPicker left
        /// null, when the prefab has no button component or no AvatarConfigurator is found among
        /// the parents.
        /// </summary>
        private AvatarCharacteristicsButton AddColorPickerButton(Transform parent, SubMenuEntry menuCategory, out AvatarColorPicker colorPicker)
        {
            colorPicker = null;
            var buttonPrefab = _platformState.IsIphone ? _iPhonesubMenuButtonPrefab : _subMenuButtonPrefab;
            var buttonContainer = Instantiate(buttonPrefab, parent);
            if (buttonContainer.TryGetComponent(out AvatarCharacteristicsButton newButton))
            {
                newButton.SetCustomIcon(_colorPickerIcon);

                Transform colorPickerParent = parent;
                // The picker is placed under the AvatarConfigurator, outside this category's row.
                if (GetComponentInParent<AvatarConfigurator>() is { } avatarConfigurator)
                {
                    colorPickerParent = avatarConfigurator.transform;
                }
                else
                {
                    return null;
                }

                var colorpickerContainer = Instantiate(_colorPickerPrefab, colorPickerParent);
                _colorPickerContainers.Add(colorpickerContainer);
                colorPicker = colorpickerContainer.GetComponentInChildren<AvatarColorPicker>();
                // If the prefab has no picker component, the button is returned without click
                // handlers and without the saved colour.
                if (colorPicker == null)
                {
                    Debug.LogError("No AvatarColorPicker component found on ColorPickerPrefab.");
                    return newButton;
                }
                colorPicker.InitializeColorPicker(menuCategory.ColorPickerVMin, menuCategory.ColorPickerVMax);
                // Ties the picker to the button's transform.
                colorPicker.SetRelativeTransform(buttonContainer.transform);
                
                // Picker and button both start from the saved colour of this setting.
                Color color = _avatarManager.CurrentSettings.GetColor(menuCategory.SettingType);
                colorPicker.SetColor(color);
                newButton.SetColor(color);

                // Each change in the picker is saved at once and updates the selection marks, so
                // swatches lose their mark while a custom colour is picked.
                colorPicker.ColorModified += (color) =>
                {
                    newButton.SetColor(color);
                    _avatarManager.CurrentSettings.SetColor(color, menuCategory.SettingType);
                    RefreshColorPickSelection(menuCategory);
                };

                // A lambda cannot capture an out parameter in C#, so the picker is copied to a
                // local first.
                AvatarColorPicker localColorPicker = colorPicker;
                // The first callback opens or closes the picker and resyncs it to the saved
                // colour. The third recolours the button from the saved settings.
                newButton.Initialize(() =>
                {
                    localColorPicker.ToggleOpenState();
                    localColorPicker.SetColor((_avatarManager.CurrentSettings.GetColor(menuCategory.SettingType)));
                }, 
                null,
                () =>
                {
                    newButton.SetColor(_avatarManager.CurrentSettings.GetColor(menuCategory.SettingType));
                });
                return newButton;
            }

            return null;
        }

        /// <summary>
        /// Instantiates a visual container with a slider to pick colors for a specific body part
        /// </summary>
        private void InstantiateMenuSlider(SubMenuEntry menuCategory)
        {
            // The slider sits in its own visual container, which, unlike the other types, is not
            // stored on the category.
            var visualsContainerParent = _platformState.IsIphone ? _iPhonevisualsContainerPrefab : _visualsContainerPrefab;
            var visualsContainer = Instantiate(visualsContainerParent, _contentParent);
            var sliderParent = _platformState.IsIphone ? _iPhonesliderSubMenuPrefab : _sliderSubMenuPrefab;
            var sliderContainer = Instantiate(sliderParent, visualsContainer.transform);
            // _avatarConfigurationSlider holds only the last slider category; each slider is also
            // kept per setting type for RefreshSliderState.
            if (sliderContainer.TryGetComponent(out _avatarConfigurationSlider))
            {
                _sliders[menuCategory.SettingType] = _avatarConfigurationSlider;
                _avatarConfigurationSlider.Initialize(menuCategory.LeftSliderColor, menuCategory.RightSliderColor);
                // Slider changes are saved directly; no other controls need refreshing.
                _avatarConfigurationSlider.OnConfigurationSliderColorChanged += (color) =>
                {
                    _avatarManager.CurrentSettings.SetColor(color, menuCategory.SettingType);
                    Debug.Log("COLOR CHANGED TO " + color);
                };
                
                RefreshSliderState(menuCategory.SettingType);
            }
        }

        public void RefreshSliderState(AvatarSetting settingType)
        {
            // Falls back to the most recent slider when none is registered for the setting; it
            // throws if no slider was ever created.
            AvatarConfigurationSlider slider = _sliders.TryGetValue(settingType, out AvatarConfigurationSlider found) ? found : _avatarConfigurationSlider;
            // Moves the slider to its colour closest to the saved colour.
            slider.SetSliderToClosestColor(_avatarManager.CurrentSettings.GetColor(settingType));
        }

        /// <summary>
        /// Creates all selection buttons for the given body part
        /// </summary>
        private void InstantiateMenuButtons(List<BackendFileInfo> avatarVisuals, SubMenuEntry menuCategory)
        {
            var currentSettings = _avatarManager.CurrentSettings;
            // The same list instance goes to category.Visuals, so the null entry inserted below
            // for empty selection is also in category.Visuals.
            var correctTagVisuals = GetSortedAvatarVisuals(avatarVisuals, menuCategory).ToList();
            menuCategory.Visuals = correctTagVisuals;

            var visualsContainerParent = _platformState.IsIphone ? _iPhonevisualsContainerPrefab : _visualsContainerPrefab;
            GameObject visualsContainer = menuCategory.VisualsContainer = Instantiate(visualsContainerParent, _contentParent);
            
            Transform buttonParent = visualsContainer.transform;
            
            if (menuCategory.AllowEmptySelection)
            {
                // The null entry becomes the first button: its id is null, and pressing it passes
                // a null id to ChooseComponent.
                correctTagVisuals.Insert(0, null);
            }
            
            foreach (var visual in correctTagVisuals)
            {
                var buttonPrefab = _platformState.IsIphone ? _iPhonesubMenuButtonPrefab : _subMenuButtonPrefab;
                GameObject buttonContainer = Instantiate(buttonPrefab, buttonParent);
                if (buttonContainer.TryGetComponent(out AvatarCharacteristicsButton newButton))
                {
                    if (menuCategory.CustomSprite != null)
                    {
                        newButton.SetCustomIcon(menuCategory.CustomSprite);
                    }
                    
                    // Prefer custom color for custom sprite over thumb
                    if (menuCategory.CustomSpriteColor != default)
                    {
                        newButton.SetColor(menuCategory.CustomSpriteColor);
                    }
                    
                    // Prefer color for no thumb scenario
                    if (menuCategory.PrefetchColor != default)
                    {
                        newButton.SetColor(menuCategory.PrefetchColor);
                    }
                    else if (menuCategory.BackgroundColor != default)
                    {
                        newButton.SetColor(menuCategory.BackgroundColor);
                    }
                    
                    // A press saves the chosen component and then updates the selection marks for
                    // this category only.
                    newButton.Initialize(() =>
                    {
                        _avatarManager.CurrentSettings.ChooseComponent(visual?.id, menuCategory.SettingType, menuCategory.AllowEmptySelection);
                        RefreshButtonActivations(menuCategory);
                    }, visual?.id);
                    
                    menuCategory.SubMenuButtons.Add(newButton);
                }
            }

            RefreshButtonActivations(menuCategory);
        }

        /// <summary>
        /// Keeps the visuals whose tags contain the category tag, then orders them by the
        /// category's sorting rule; any other rule keeps the backend order.
        /// </summary>
        private IEnumerable<BackendFileInfo> GetSortedAvatarVisuals(List<BackendFileInfo> avatarVisuals, SubMenuEntry menuCategory)
        {
            var result = avatarVisuals.Where(bfi =>
            {
                return bfi.tags.Contains(menuCategory.Tag);
            });

            result = menuCategory.SortingBehavior switch
            {
                SubMenuSortingBehavior.Title => result.OrderBy((v) => v.MetaData?.Title),
                SubMenuSortingBehavior.BoundsVolume =>
                    result.OrderBy((v) =>
                    {
                        // Visuals without bounds get volume 0 and sort first; for example, a size
                        // of 1 by 2 by 0.5 gives 1.
                        var bounds = v.MetaData?.ModelMetaData?.Bounds;
                        if (bounds == null) return 0;
                        var size = bounds.Value.size;
                        return size.x * size.y * size.z;
                    }),
                _ => result
            };

            return result;
        }

        /// <summary>
        /// A button is marked when its InfoId is among the settings' active object ids. With no
        /// settings, the list is empty and no button is marked.
        /// </summary>
        private void RefreshButtonActivations(SubMenuEntry category)
        {
            var settings = _avatarManager.CurrentSettings;
            List<string> activeIds = settings?.GetObjectIds() ?? new List<string>();
            
            Debug.Log("Active ids " + activeIds.ToStringList());
            bool eitherEntryActive = false;
            foreach (var button in category.SubMenuButtons)
            {
                bool isActive = activeIds.Contains(button.InfoId);
                button.SetSelectIconState(isActive);
                if (isActive)
                {
                    eitherEntryActive = true;
                }
            }
            
            // Mark empty entry as selected if there is no other selection
            if (!eitherEntryActive && category.AllowEmptySelection)
            {
                // Index 0 is the empty entry, because its null visual was inserted first.
                category.SubMenuButtons[0].SetSelectIconState(true);
            }
        }

        private void InstantiateHeadline(SubMenuEntry menuCategory)
        {
            var headlinePrefab = _platformState.IsIphone ? _iPhoneheadlinePrefab : _headlinePrefab;
            var headline = Instantiate(headlinePrefab, _contentParent);
            // A headline prefab without TMP_Text is still added, but gets no text.
            TMP_Text headlineComponent = headline.GetComponent<TMP_Text>();
            if (headlineComponent != null)
            {
                headlineComponent.text = menuCategory.Headline;
            }
        }

        /// <summary>
        /// Either refreshes active buttons or the slider state (depending on the used SubMenuEntryType) when the AvatarConfigurator has changed the configuration state
        /// </summary>
        private void OnMenuTypeChanged()
        {
            if (_menuType == _configuratorState.MenuType.Value)
            {
                foreach (SubMenuEntry category in _menuCategories)
                {
                    switch (category.Type)
                    {
                        case SubMenuEntryType.ColorPicker:
                            RefreshColorPickSelection(category);
                            break;
                        case SubMenuEntryType.Slider:
                            RefreshSliderState(category.SettingType);
                            break;
                        case SubMenuEntryType.Buttons:
                            foreach (AvatarCharacteristicsButton button in category.SubMenuButtons)
                            {
                                // Thumbnails are fetched again, passing the background colour,
                                // each time this menu type becomes current.
                                button.FetchThumbnail(category.BackgroundColor);
                            }
                            RefreshButtonActivations(category);
                            break;
                    }
                }
            }
        }
    }
}
