using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace TorvoLia.Localization
{
    /// <summary>
    /// The texts of the active language, read from its language file: a JSON object from translation key to text.
    /// A key the file lacks is shown as itself. Listeners hear LanguageChanged once a language is loaded.
    /// </summary>
    public class LocalizationManager : ILocalizationManager
    {
        private Dictionary<string, string> _texts = new Dictionary<string, string>();
        private LanguageEnum _activeLanguage = LanguageEnum.None;

        public event Action<LanguageEnum> LanguageChanged;

        public LanguageEnum GetActiveLanguage()
        {
            return _activeLanguage;
        }

        /// <summary>Loads the language's texts from the file; false (and the language kept) if it cannot be read.</summary>
        public bool SetActiveLanguage(LanguageEnum language, string languageFilePath)
        {
            try
            {
                string json = File.ReadAllText(languageFilePath);
                _texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(json) ?? new Dictionary<string, string>();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException || e is ArgumentException)
            {
                Core.Log?.LogError($"LocalizationManager: cannot load {language} from {languageFilePath}: {e.Message}");
                return false;
            }

            _activeLanguage = language;
            LanguageChanged?.Invoke(language);
            return true;
        }

        public string GetLocalizedText(string key)
        {
            if (string.IsNullOrEmpty(key)) return "";
            if (_texts.TryGetValue(key, out string text)) return text;
            Core.Log?.LogWarning($"LocalizationManager: no {_activeLanguage} text for '{key}'");
            return key;
        }
    }
}
