/*
 * Builds the model-processing options popup. On Start it resets the static Settings to defaults,
 * then fills three containers with one button per allowed value: texture resolution limit, KTX
 * mode and Draco mode. Pressing a button restyles its group so only that button looks selected,
 * and writes the value into Settings, where other code reads it through the static property. A
 * show-more and show-less pair toggles the advanced section. Because that flag is static, the
 * choice carries over to the next popup instance.
 */
using System;
using Common.CVI;
using SynergyXR.ContentProcessingModule.Types;
using Synergy.Modules.PopupSystem;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Pelberia.Common.Procedures
{
    public class ModelProcessingSettingsPopup : SynergyPopup
    {
        /// <summary>
        /// Reset to defaults on each Start and then changed by button presses, so readers see the
        /// choices from the most recently opened popup.
        /// </summary>
        public static ModelProcessingSettings Settings { get; private set; } = null!;

        /// <summary>
        /// Static, so the expanded or collapsed state outlives a single popup instance.
        /// </summary>
        private static bool _showAdvancedSettings;

        [SerializeField] private Button _showMoreButton = null!;
        [SerializeField] private Button _showLessButton = null!;
        [SerializeField] private GameObject _advancedSettings = null!;
        [SerializeField] private GameObject _textureSizeSetting = null!;
        [SerializeField] private GameObject _textureCompressionSetting = null!;
        [SerializeField] private GameObject _meshCompressionSetting = null!;
        [SerializeField] private Button _buttonPrefab = null!;

        private void Start()
        {
            _showMoreButton.onClick.AddListener(() => ToggleAdvancedSettings(true));
            _showLessButton.onClick.AddListener(() => ToggleAdvancedSettings(false));
            
            Settings = ModelProcessingSettings.Default();
            CreateButtons(_textureSizeSetting, ModelProcessingSettings.TextureResolutionLimits, Settings.TextureResolutionLimit!.Value,
                textureSize => Settings.TextureResolutionLimit = textureSize);
            CreateButtons(_textureCompressionSetting, ModelProcessingSettings.KTXProcessingModes, Settings.KTX,
                ktx => Settings.KTX = ktx);
            CreateButtons(_meshCompressionSetting, ModelProcessingSettings.DracoProcessingModes, Settings.Draco,
                draco => Settings.Draco = draco);
            
            UpdateButtonState();
        }

        private void CreateButtons<T>(GameObject parent, T[] values, T defaultValue, Action<T> onButtonPressed)
        {
            var buttons = new Button[values.Length];
            Button? defaultButton = null; 
            for (var index = 0; index < values.Length; index++)
            {
                var value = values[index];
                var button = Instantiate(_buttonPrefab, parent.transform);
                buttons[index] = button;
                
                button.GetComponentInChildren<TMP_Text>().text = value.ToString();
                
                // If no value equals the default, defaultButton stays null and every button starts
                // unselected.
                if (value.Equals(defaultValue)) defaultButton = button;
                
                // Both value and button are declared inside the loop body, so each listener
                // captures its own pair.
                button.onClick.AddListener(() =>
                {
                    UpdateSettingButtons(buttons, button);
                    onButtonPressed(value);
                });
            }
            
            UpdateSettingButtons(buttons, defaultButton);
        }

        private static void UpdateSettingButtons(Button[] buttons, Button? selectedButton)
        {
            foreach (var button in buttons)
            {
                // The chosen button gets the hollow theme and every other button the silkscreen
                // one.
                button.GetComponent<StylableButton>().ButtonColorTheme = button == selectedButton
                    ? StylableButton.ColorTheme.MONO_HOLLOW
                    : StylableButton.ColorTheme.MONO_SILKSCREEN;
            }
        }

        private void ToggleAdvancedSettings(bool state)
        {
            _showAdvancedSettings = state;
            UpdateButtonState();
        }

        private void UpdateButtonState()
        {
            _showMoreButton.gameObject.SetActive(!_showAdvancedSettings);
            _showLessButton.gameObject.SetActive(_showAdvancedSettings);
            _advancedSettings.SetActive(_showAdvancedSettings);
        }
    }
}
