/*
 * Sets up shared localization state in Awake. It initializes MessageManager, installs a Unity
 * logger and a new LocalizationManager in Core, then loads English from LanguageFile under the
 * streaming assets folder.
 */
using MessageSystem;
using UnityEngine;
using TorvoLia;
using TorvoLia.Localization;

namespace Pelberia.Common
{
    public class SynergyLocalizationManager : MonoBehaviour
    {
        private LocalizationManager _manager;
        public string LanguageFile;

        private string _languageToLoad;

        void Awake()
        {
            MessageManager.Initialize();
            TorvoLia.Localization.Core.Log = new LogUnity();
            TorvoLia.Localization.Core.LocalizationManager = new LocalizationManager();
            _manager = TorvoLia.Localization.Core.LocalizationManager as LocalizationManager;
            
            // The path always contains at least the slash, so the second check below never fires;
            // only an unset LanguageFile logs the error and skips loading.
            _languageToLoad = Application.streamingAssetsPath + "/" + LanguageFile;
            
            Debug.Log("path is " + _languageToLoad);
            
            if (string.IsNullOrEmpty(LanguageFile) || string.IsNullOrEmpty(_languageToLoad)) {
                Debug.LogError("For the Example you must manually set the path to the example .json files " +
                               "located at \n Your project Directory\\Assets\\TorvoLia\\BelvoTo_GenericMonoBehaviours" +
                               "\\LocalizationSystem\\Example");
                return;
            }

            if (_manager.SetActiveLanguage(LanguageEnum.English, _languageToLoad)) {
                Debug.Log("languageLoaded");
            }
        }
    }
}
