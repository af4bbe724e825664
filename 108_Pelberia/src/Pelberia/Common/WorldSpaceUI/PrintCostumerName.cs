/*
 * Shows the active backend's customer name in a text field. While enabled it listens for language
 * changes, storage manager initialization and license key failures. Initialization starts the
 * lookup: the localized detecting text is shown until the settings callback writes the customer
 * name in upper case. On a settings error or a license failure the field shows _defaultTextValue
 * instead. That value starts as an English string and is replaced by the localized NoActiveBackend
 * text on each language change.
 */
using System;
using TMPro;
using UnityEngine;
using BelvoTo.ContentSystem;
using BelvoTo.Utilities;
using TorvoLia;
using TorvoLia.Localization;

namespace Pelberia.Common.WorldSpaceUI
{
    public class PrintCostumerName :MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _textField;
        [SerializeField]
        private Pelberia.PC.RemoteSupport.ScriptLocalisationReferenceAssist _referenceAssist;
        
        private LocalizationManager _localisationManager;

        private string _defaultTextValue = "No active backend";

        private void OnEnable()
        {
            // Looked up once and kept, and OnDisable relies on it being set here.
            if (_localisationManager == null)
            {
                _localisationManager = TorvoLia.Localization.Core.LocalizationManager as LocalizationManager;
            }
            _localisationManager.LanguageChanged += OnLanguageChanged;
            MonoSingleton<ContentSpaceManager>.Instance.StorageManagerInitialized += OnStorageManagerInitialized;
            MonoSingleton<ContentSpaceManager>.Instance.ContentSystemManager.OnLicensKeyFailed += OnLicensKeyFailed;
        }
        
        private void OnDisable()
        {
            _localisationManager.LanguageChanged -= OnLanguageChanged;
            
            // SafeInstance is checked so unsubscribing is skipped when the manager is already
            // gone.
            if (MonoSingleton<ContentSpaceManager>.SafeInstance != null)
            {
                MonoSingleton<ContentSpaceManager>.SafeInstance.StorageManagerInitialized -= OnStorageManagerInitialized;
                MonoSingleton<ContentSpaceManager>.SafeInstance.ContentSystemManager.OnLicensKeyFailed -= OnLicensKeyFailed;
            }
        }

        private void OnLanguageChanged(LanguageEnum newLanguage)
        {
            _defaultTextValue = _localisationManager.GetLocalizedText(_referenceAssist.NoActiveBackend);
        }

        private void OnStorageManagerInitialized()
        {
            FindAndPrintCostumerName();
        }

        private void OnLicensKeyFailed(Action<string> setNewLicenseKeyAction)
        {
            _textField.text = _defaultTextValue;
        }

        private void FindAndPrintCostumerName()
        {
            var storageManager = MonoSingleton<ContentSpaceManager>.Instance.StorageManager;
            // Nothing is shown when there is no storage manager or backend, and the field keeps
            // its current text.
            if (storageManager is { } manager)
            {
                if (manager.GetBackend() is { } backend)
                {
                    _textField.text = _localisationManager.GetLocalizedText(_referenceAssist.DetectingBackend);
                    // Only the success and error callbacks change the field; progress reports are
                    // ignored.
                    backend.GetApplicationSettings(settings =>
                    {
                        _textField.text = settings.customerName.ToUpper();
                    }, error =>
                    {
                        _textField.text = _defaultTextValue;
                    }, progress =>
                    {
                    });
                }
            }
        }
    }
}
