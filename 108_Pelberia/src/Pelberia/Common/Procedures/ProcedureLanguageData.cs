/*
 * Manages the speech texts and generated voice audio of one localized bundle folder for one
 * locale. It holds two dictionaries: the voice text, which is the bundle's own speech dictionary,
 * and a cache that records the text each <key>.ogg in the Voice folder was made from. Keys whose
 * voice text differs from their cache entry are sent to text-to-speech, converted to Ogg, and
 * their cache entry is updated so they are not generated again. Static members hold a voice
 * catalog that GeneralInit loads once, and a lookup from folder path to instance. Most edits stay
 * in memory until a saving method runs, and the async generation paths share a one-slot semaphore.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Common.CVI;
using Newtonsoft.Json;
using Pelberia.Common.Localization;
using Pelberia.Common.Setup;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using UnityEngine;
using BelvoTo.InternalBackend;
using BelvoTo.UnityUtil;
using BelvoTo.Utilities;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// One instance per bundle folder and locale. The constructor registers each new instance in
    /// the static lookup, so the most recently built instance for a path is the one
    /// GetLanguageState returns.
    /// </summary>
    public class ProcedureLanguageData
    {
        /// <summary>
        /// Underscore form such as "en_us". It names the .sxrv and .cache files, and
        /// CountryCodeSpeech splits it on '_'.
        /// </summary>
        public string Locale;

        private string _languagePath;
        private string _voiceFolderPath;
        private string _audioFolderPath;
        private string _voiceTextFilePath;
        private string _cacheTextFilePath;
        /// <summary>
        /// Maps each key to the text its voice file was last generated from; a key whose voice text
        /// differs from this needs new audio. It is null when the cache file exists but cannot be
        /// read.
        /// </summary>
        private Dictionary<string, string> _cacheText;
        private readonly LocalizedBundle _bundle;

        /// <summary>
        /// Taken by GetVoiceFiles, GenerateAndSaveChangedText and UpdateAndGetAudioPath. The other
        /// mutating methods do not take it.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        // The language data of each bundle folder, as its bundle made it.
        private static readonly Dictionary<string, ProcedureLanguageData> _byLanguagePath = new Dictionary<string, ProcedureLanguageData>();

        /// <summary>
        /// The language data of the bundle <paramref name="bundleName"/> of the procedure edited in <paramref name="editorFolder"/>.
        /// </summary>
        public static ProcedureLanguageData GetLanguageState(string editorFolder, string bundleName)
        {
            // Path.GetFullPath normalizes the path the same way the constructor does when it
            // registers, so relative and absolute forms of one folder reach the same entry. The
            // result is null when no instance was built for that folder.
            _byLanguagePath.TryGetValue(Path.GetFullPath(Path.Combine(editorFolder, LocalizedLoader.DATA_PATH_NAME, bundleName)), out var data);
            return data;
        }

        public string CountryCodeSpeech
        {
            // Turns "en_us" into "en-US". Locale must contain '_', because the second split part
            // is read; any part after a second '_' is dropped. A null Locale gives null.
            get { return Locale != null ? Locale.Split('_')[0] + "-" + Locale.Split('_')[1].ToUpper() : null; }
        }
        private Dictionary<string, string> _voiceText
        {
            // Not a copy: reads and writes through this property change the bundle's own speech
            // dictionary.
            get { return _bundle.SpeechDictionary; }
        }
        public LanguageSetting LanguageSetting { get; set; }

        public ProcedureLanguageData(string languagePath, string locale, LocalizedBundle bundle)
        {
            this.Locale = locale;

            _languagePath = languagePath;
            _bundle = bundle;
            // Registered before the directories exist, so the entry is present even if directory
            // creation throws.
            _byLanguagePath[Path.GetFullPath(languagePath)] = this;

            //create directories, if missing
            if (!Directory.Exists(_languagePath))
            {
                Directory.CreateDirectory(_languagePath);
            }
            // The Voice folder holds generated <key>.ogg files and the cache file. The Sounds
            // folder is only checked by UpdateAndGetAudioPath for ready-made files.
            _voiceFolderPath = Path.Combine(_languagePath, "Voice");
            if (!Directory.Exists(_voiceFolderPath))
            {
                Directory.CreateDirectory(_voiceFolderPath);
            }
            _audioFolderPath = Path.Combine(_languagePath, "Sounds");
            if (!Directory.Exists(_audioFolderPath))
            {
                Directory.CreateDirectory(_audioFolderPath);
            }

            // read local language texts
            _voiceTextFilePath = Path.Combine(_languagePath, Locale + ".sxrv");
            // Seeds the .sxrv file from the bundle's dictionary only when no such file exists; an
            // existing file is neither read nor changed here.
            if (!File.Exists(_voiceTextFilePath))
            {
                ProcedureFileUtils.SaveSpeechDictionary(_voiceTextFilePath, _voiceText);
            }
            _cacheTextFilePath = Path.Combine(_voiceFolderPath, Locale + ".cache");
                        
            // Must run after _cacheTextFilePath is set, because it loads that file. When reading
            // fails because the file is absent, LoadOrCreate already writes an empty one.
            RefreshFromDisk();

            if(!File.Exists(_cacheTextFilePath))
            {
                ProcedureFileUtils.SaveSpeechDictionary(_cacheTextFilePath, _cacheText);
            }
        }
        public (Dictionary<string, string>, Dictionary<string, string>) GetTexts()
        {
            if (_voiceText == null)
            {
                RefreshFromDisk();
            }
            // Returns copies, so callers can change the returned dictionaries without touching
            // this instance.
            return (new Dictionary<string, string>(_voiceText), new Dictionary<string, string>(_cacheText));
        }

        /// <summary>
        /// Makes GeneralInit fill the static catalog at most once per process.
        /// </summary>
        private static bool _initRun = false;
        private static List<VoiceDescription> _allVoices = null;

        /// <summary>
        /// GeneralInit fills both lists in step, but only the names are sorted afterwards. An index
        /// into one list therefore does not match the same index in the other.
        /// </summary>
        private static List<string> _allLanguageCodes = new List<string>();
        private static List<string> _allLanguageNames = new List<string>();
        private static Dictionary<string, List<VoiceDescription>> _voicesForLanguage =
            new Dictionary<string, List<VoiceDescription>>();
        private static Dictionary<string, string> _languageNameToCode = new Dictionary<string, string>();
        private static Dictionary<string, string> _languageCodeToName = new Dictionary<string, string>();

        public static List<string> AllLanguageNames => _allLanguageNames;

        /// <summary>
        /// Maps a display name from AllLanguageNames back to its normalized locale, such as
        /// "en_us". Returns null before GeneralInit and for unknown names.
        /// </summary>
        public static string GetLocaleFor(string countryName)
        {
            return _languageNameToCode.TryGetValue(countryName, out string locale) ? locale : null;
        }

        public static string GetNameFromLocale(string locale, bool removeRegionInfo = true)
        {
            // normalize to an IETF tag (lang-region, lowercase)
            string key = locale.Replace("_", "-").ToLowerInvariant();

            // local names/codes map first
            if(!_languageCodeToName.TryGetValue(locale.ToLowerInvariant(), out string name))
            {
                //if not found, try system culture as a fallback
                try
                {
                    // Fallback for locales that have no listed voice: "de_AT" becomes the tag
                    // "de-at", and the culture's English name is used.
                    name = CultureInfo.GetCultureInfoByIetfLanguageTag(key).EnglishName;
                }
                catch(CultureNotFoundException)
                {
                    // Returns the hyphenated lowercase tag, not the input as it was given.
                    return key; // last resort: just show the code
                }
            }
            //remove region info
            if (removeRegionInfo && name.Contains("("))
            {
                // Worked example: in "English (United States)" the "(" is at 8, so start is 7 and
                // end is 23, just past ")". Removing 16 characters leaves "English". Only the
                // first parenthesized part is removed.
                int start = name.IndexOf("(") - 1; // start 1 character ahead of the "(" to also remove the space
                int end = name.IndexOf(")", start) + 1;
                name = name.Remove(start, end - start);
            }

            return name;
        }

        public static async Task<string> GeneralInit()
        {
            // The flag is set before the first await. A concurrent or later call therefore returns
            // null at once, and so does a call after a first run that failed.
            if (_initRun)
            {
                return null;
            }
            _initRun = true;
            Debug.Log("Running ProcedureLanguageData GeneralInit");

            (List<VoiceDescription> voices, string error) voiceList = await ProcedureLanguageData.ListVoices();
            if(voiceList.error != null)
            {
                Debug.LogError(voiceList.error);
                return voiceList.error;
            }
            _allVoices = voiceList.voices;
            Debug.Log("Got " + _allVoices.Count + " voices");

            _allLanguageCodes.Clear();
            _voicesForLanguage.Clear();

            foreach(VoiceDescription voice in _allVoices)
            {
                // Normalizes "en-US" to "en_us", the key form used throughout this class and
                // expected by GetVoicesForLanguage.
                string locale = voice.Locale;
                locale = locale.ToLower();
                locale = locale.Replace('-', '_');                
                // The first voice seen for a locale decides that locale's display name and its
                // place in the lists. Later voices for the same locale only join its voice list.
                if (!_voicesForLanguage.TryGetValue(locale, out List<VoiceDescription> voicesForLanguage))
                {
                    voicesForLanguage = new List<VoiceDescription>();
                    _voicesForLanguage[locale] = voicesForLanguage;
                    string localeName = voice.LocaleName;
                    _allLanguageNames.Add(localeName);
                    _allLanguageCodes.Add(locale);
                    _languageNameToCode[localeName] = locale;
                }
                voicesForLanguage.Add(voice);
            }

            //now add all secondary locales
            foreach (VoiceDescription voice in _allVoices)
            {
                // A secondary locale only adds the voice to a locale that some voice already has
                // as its primary locale. Other secondary locales are ignored and get no display
                // name.
                if (voice.SecondaryLocaleList != null)
                {
                    foreach (string secondaryLocale in voice.SecondaryLocaleList)
                    {
                        string locale = secondaryLocale.ToLower();
                        locale = locale.Replace('-', '_');
                        if (_voicesForLanguage.TryGetValue(locale, out List<VoiceDescription> voicesForLanguage))
                        {
                            voicesForLanguage.Add(voice);
                        }
                    }
                }
            }        
            _allLanguageNames.Sort();

            Debug.Log("Final count of languageNames " + _allLanguageNames.Count + " Public " + AllLanguageNames.Count);

            // Reverse map keyed by lowercase locale, which GetNameFromLocale queries with
            // ToLowerInvariant. If two locales share a display name, the name map keeps the later
            // locale, so the earlier locale has no entry here.
            _languageCodeToName = new Dictionary<string, string>(_languageNameToCode.Count);
            foreach(var kv in _languageNameToCode)
            {
                _languageCodeToName[kv.Value.ToLowerInvariant()] = kv.Key; // canonicalize to lowercase
            }
            return null;
        }
        
        /// <summary>
        /// Expects the normalized form, such as "en_us". For a known locale it returns the stored
        /// list itself, so changing the list changes the catalog; unknown locales get a new empty
        /// list.
        /// </summary>
        public static List<VoiceDescription> GetVoicesForLanguage(string locale)
        {
            if (!_voicesForLanguage.ContainsKey(locale))
            {
                return new List<VoiceDescription>();
            }
            return _voicesForLanguage[locale];
        }

        /// <summary>
        /// Returns the raw stored text with its markup. Both a missing key and an unset dictionary
        /// give "".
        /// </summary>
        public string GetXMLTextForKey(string id)
        {
            if (_voiceText != null)
            {
                return _voiceText.GetValueOrDefault(id, "");
            }
            return "";
        }
        /// <summary>
        /// Strips markup and decodes entities: "&lt;emphasis&gt;Hi&lt;/emphasis&gt; &amp;amp; bye"
        /// gives "Hi &amp; bye". Text that is not a well-formed fragment, such as text with a lone
        /// "&amp;", is logged and returned unchanged.
        /// </summary>
        public static string XMLToVisualText(string xmlText)
        {
            XmlNode root = new XmlDocument().CreateElement("root"); // simple trick to parse XMLtext
            try
            {
                root.InnerXml = xmlText; //InnerXml parses all the markup correctly, whereas 'ToString()' only gives back the input string
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("Failed to parse as XML: '{0}': {1}", xmlText, ex));
                return xmlText;
            }

            return root.InnerText;
        }

        /// <summary>
        /// Inverse of XMLToVisualText for plain text: parsing the escaped result gives back the
        /// same text.
        /// </summary>
        public string VisualTextToXML(string visualText)
        {
            // XText escapes markup characters, so "a<b" becomes "a&lt;b".
            return new System.Xml.Linq.XText(visualText).ToString();
        }

        /// <summary>
        /// Takes a snapshot of one key: both texts come back null when absent. tmpFilePath is a
        /// fresh copy of the key's .ogg, and the caller owns it and must delete it, as
        /// CopyLanguageKey does.
        /// </summary>
        public void GetAllInfoForKey(string guidanceId, out string guidance, out string cache, out string tmpFilePath)
        {
            guidance = cache = tmpFilePath = null;

            if (_voiceText == null)
            {
                RefreshFromDisk();
            }

            // TryGetValue sets the out value to null when the key is absent.
            _voiceText.TryGetValue(guidanceId, out guidance);
            _cacheText.TryGetValue(guidanceId, out cache);

            string voicePath = Path.Combine(_voiceFolderPath, guidanceId + ".ogg");
            if (File.Exists(voicePath))
            {
                tmpFilePath = ProcedureContentUtility.GetEmptyTempPath();
                File.Copy(voicePath, tmpFilePath); // we do not want our tmpFile to be deleted because someone still uses the sound from the file or wants to open the file
            }            
        }

        public bool HasTextForKey(string guidanceId)
        {
            // False for a missing key and for a key whose text is null or empty.
            return _voiceText != null && _voiceText.TryGetValue(guidanceId, out string _voiceText2) && !string.IsNullOrEmpty(_voiceText2);
        }

        /// <summary>
        /// Counterpart of GetAllInfoForKey: a null value removes that part of the key. Only the
        /// dictionaries in memory change, so SaveDictionaries must run to persist them. The temp
        /// file is copied rather than moved, so the caller still owns it.
        /// </summary>
        public void UpdateAllInfoForKey(string guidanceId, string guidance, string cache, string tmpFilePath)
        {
            Debug.Log("UpdateAllInfoForKey " + Locale + ": " + guidanceId + ", " + (guidance ?? "null") + ", " + (cache ?? "null") + ", " + (tmpFilePath ?? "null"));

            if (guidance == null)
            {
                _voiceText.Remove(guidanceId);
            }
            else
            {
                _voiceText[guidanceId] = guidance;
            }

            if (cache == null)
            {
                _cacheText.Remove(guidanceId);
            }
            else
            {
                _cacheText[guidanceId] = cache;
            }
                        
            string voicePath = Path.Combine(_voiceFolderPath, guidanceId + ".ogg");
            if (tmpFilePath == null)
            {
                // Unregisters the path from the bundle before deleting the file, so the bundle
                // does not keep a path to a file that is gone.
                _bundle.RemoveFileFromDictionary(voicePath);
                // No QuizVoiceDescrition used file -> delete it
                if (File.Exists(voicePath))
                {
                    File.Delete(voicePath);
                }
            }
            else
            {
                // Overwriting replaces an older voice file of the same key; the path is then
                // registered with the bundle.
                File.Copy(tmpFilePath, voicePath, overwrite:true);
                _bundle.AddFileToDictionary(voicePath, false);
            }
        }

        /// <summary>
        /// Gets the current values for the key and the absolute path for the voice file stored for it.
        /// Can be used in scenarios where the existing values should be possibly reused.
        /// The FilePath in particular returns <c>null</c> (empty) if no matching file exists.
        /// </summary>
        public KeyInfo GetKeyInfo(string bundleName, string key)
        {
            // BundleName and Key are always set, even when every other field stays null.
            KeyInfo currentVoiceInfo = new KeyInfo {BundleName = bundleName, Key = key};

            if (string.IsNullOrEmpty(key))
            {
                return currentVoiceInfo;
            }

            // retrieve store context
            if (_voiceText != null)
            {
                // TryGetValue leaves MainValue null when the key has no text.
                _voiceText.TryGetValue(key, out currentVoiceInfo.MainValue);
            }

            if (_cacheText != null)
            {
                _cacheText.TryGetValue(key, out currentVoiceInfo.CacheValue);
            }

            // default keep the value and path of the old file
            string voicePath = Path.Combine(_voiceFolderPath, key + ".ogg");
            if (File.Exists(voicePath))
            {
                // Points at the live voice file, not a copy.
                currentVoiceInfo.FilePath = voicePath;
            }

            return currentVoiceInfo;
        }

        // Hacky way to copy language key with all properties
        public void CopyLanguageKey(string oldId, string newId)
        {
            // Goes through a temp copy of the audio, so the old key's file stays in place and the
            // new key gets its own .ogg. Like UpdateAllInfoForKey, this changes memory only until
            // SaveDictionaries runs.
            GetAllInfoForKey(oldId, out var guidance, out var cache, out var tmpAudioFilePath);
            UpdateAllInfoForKey(newId, guidance, cache, tmpAudioFilePath);
            // The temp copy was only needed for the transfer.
            if (tmpAudioFilePath != null && File.Exists(tmpAudioFilePath))
            {
                File.Delete(tmpAudioFilePath);
            }
        }

        /// <summary>
        /// Writes both dictionaries. In-memory edits from UpdateAllInfoForKey, CopyLanguageKey and
        /// MarkTextAsUpdated reach disk through this method or another method that saves.
        /// </summary>
        public void SaveDictionaries()
        {
            if (_voiceText == null)
            {
                RefreshFromDisk();
            }
            ProcedureFileUtils.SaveSpeechDictionary(_voiceTextFilePath, _voiceText);
            ProcedureFileUtils.SaveSpeechDictionary(_cacheTextFilePath, _cacheText);
        }

        public void ChangeXMLGuidance(string guidanceId, string xmlGuidance, bool save = true)
        {
            if (_voiceText == null)
            {
                RefreshFromDisk();
            }
            // The cache is left unchanged, so the key now differs from its cache entry.
            // GetVoiceFiles lists it as missing until new audio is generated.
            _voiceText[guidanceId] = xmlGuidance;
            if (save)
            {
                ProcedureFileUtils.SaveSpeechDictionary(_voiceTextFilePath, _voiceText);
            }
        }

        public void ChangeVisualGuidance(string guidanceId, string visualGuidance)
        {
            // Escapes the plain text first, so a '<' typed by the user stays text instead of
            // becoming markup, and the result is saved at once.
            ChangeXMLGuidance(guidanceId, VisualTextToXML(visualGuidance), true);
        }

        private void RefreshFromDisk()
        {
            // Reloads only the cache dictionary; the voice text stays the bundle's dictionary.
            _cacheText = LoadOrCreate(_cacheTextFilePath);
        }

        /// <summary>
        /// Returns the parsed dictionary. If reading throws and the file is absent, it creates,
        /// saves and returns an empty case-insensitive dictionary. If the file exists but cannot be
        /// read, it logs and returns null.
        /// </summary>
        private Dictionary<string, string> LoadOrCreate(string jsonPath)
        {
            try
            {
                return ProcedureFileUtils.ReadSpeechDictionary(jsonPath);
            }
            catch (Exception ex)
            {
                if (!File.Exists(jsonPath))
                {
                    Dictionary<string, string> newDict = new(StringComparer.OrdinalIgnoreCase);
                    ProcedureFileUtils.SaveSpeechDictionary(jsonPath, newDict);
                    return newDict;
                }
                else
                {
                    Debug.LogError("Could not read contents of " + jsonPath + ": " + ex);
                }
                return null;
            }
        }

        /// <summary>
        /// Runs synchronously despite its signature, since it awaits nothing. usedKeys' comparer
        /// decides case matching; the sets from FindUsedShortKeys ignore case. Neither file is
        /// written when FindUnusedKeys returns null.
        /// </summary>
        public async Task CleanupUnusedText(HashSet<string> usedKeys)
        {
            List<string> unusedKeys = FindUnusedKeys(usedKeys);
            if (unusedKeys == null)
            {
                return;
            }

            RemoveKeys(unusedKeys);

            ProcedureFileUtils.SaveSpeechDictionary(_voiceTextFilePath, _voiceText);
            ProcedureFileUtils.SaveSpeechDictionary(_cacheTextFilePath, _cacheText);
        }


        /// <summary>
        /// Deletes every .ogg in the Voice folder whose name without extension is not in usedKeys.
        /// A failed deletion is logged and the remaining files are still processed. The
        /// dictionaries and the bundle's file registrations are not changed here.
        /// </summary>
        public async Task CleanupUnusedFiles(HashSet<string> usedKeys)
        {
            string[] allVoiceFiles = Directory.GetFiles(_voiceFolderPath, "*.ogg");
            foreach (string filePath in allVoiceFiles)
            {
                string fileName = Path.GetFileNameWithoutExtension(filePath);
                if (!usedKeys.Contains(fileName))
                {
                    try
                    {
                        Debug.Log("Deleting unused voice file " + filePath);
                        File.Delete(filePath);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Could not delete file " + filePath + ": " + e);
                    }
                }
            }
        }

        /// <summary>
        /// A key that was unused in both dictionaries appears twice in the list; the ContainsKey
        /// checks make the second pass do nothing.
        /// </summary>
        private void RemoveKeys(List<string> unusedKeys)
        {
            foreach (string key in unusedKeys)
            {
                if (_voiceText.ContainsKey(key))
                {
                    Debug.Log("Removing guidance voice key " + key + " : " + (_voiceText[key] ?? "NULL"));
                    _voiceText.Remove(key);
                }
                if (_cacheText.ContainsKey(key))
                {
                    Debug.Log("Removing guidance cache key " + key + " : " + (_cacheText[key] ?? "NULL"));
                    _cacheText.Remove(key);
                }                
            }
        }
        private List<string> FindUnusedKeys(HashSet<string> usedShortVoiceKeys)
        {
            Debug.Log("UsedVoiceKeys " + usedShortVoiceKeys.ToList().ToStringList());
            // Reloads the cache when needed.
            if (_voiceText == null || _cacheText == null)
            {
                RefreshFromDisk();
            }

            // Returning null tells CleanupUnusedText to skip both removal and saving.
            if (_voiceText == null || _cacheText == null)
            {
                Debug.LogError("Could not find used voice text");
                return null;
            }

            List<string> unusedKeys = new List<string>();
            foreach (KeyValuePair<string, string> kv in _voiceText)
            {
                if (!usedShortVoiceKeys.Contains(kv.Key))
                {
                    Debug.Log("Unused key " + kv.Key + " in voiceText ");
                    unusedKeys.Add(kv.Key);
                }
            }
            // Keys present in both dictionaries are added a second time here.
            foreach (KeyValuePair<string, string> kv in _cacheText)
            {
                if (!usedShortVoiceKeys.Contains(kv.Key))
                {
                    Debug.Log("Unused key " + kv.Key + " in cacheText ");
                    unusedKeys.Add(kv.Key);
                }
            }
            return unusedKeys;
        }

        /// <summary>
        /// Collects keys through the player's ID set. Language IDs are stored without their prefix,
        /// while language references are stored as they are. Each callback returns the value it
        /// received.
        /// </summary>
        public static HashSet<string> FindUsedShortKeys(Procedure procedure, ProcedurePlayer player)
        {
            ProcedureIDSet idutils = player.IDSet;

            // Case-insensitive, so keys that differ only in case count as one used key.
            HashSet<string> usedVoiceKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            idutils.TraverseID(procedure, (idset, obj, uid, fieldname, oldid, prefixclass, islangid) =>
            {
                if (islangid && !string.IsNullOrEmpty(uid))
                {
                    string shortUid = ProcedureIDSet.RemovePrefix(uid);
                    usedVoiceKeys.Add(shortUid);
                }
                return uid;
            });
            idutils.TraverseReferences(procedure, (idset, obj, reference, fieldname, prefixclass, islangref) =>
            {
                if (islangref && !string.IsNullOrEmpty(reference))
                {
                    string shortUid = reference;
                    usedVoiceKeys.Add(shortUid);
                }
                return reference;
            });

            return usedVoiceKeys;
        }
        
        /// <summary>
        /// Walks the procedure model directly: step UIDs, quiz question, answer and feedback IDs,
        /// audio clip names from every collected action, and each sound's key.
        /// QuizOperation.Answers, EventConfiguration.Steps and procedure.Sounds are iterated
        /// without null checks, so they must be non-null.
        /// </summary>
        public static HashSet<string> FindUsedShortKeys(Procedure procedure)
        {
            HashSet<string> usedVoiceKeys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            List<ConfigurationAction> allActions = new List<ConfigurationAction>();

            if (procedure.StepGroups != null)
            {
                foreach (StepGroup stepGroup in procedure.StepGroups)
                {
                    if (stepGroup.Steps != null)
                    {
                        foreach (Step step in stepGroup.Steps)
                        {
                            AddLanguageKey(step.UID);
                            AddActionsFromOperations(step.Operations);
                        }
                    }
                }
            }

            // Concat with an empty list only turns a null EventConfigurations into an empty
            // sequence.
            IEnumerable<EventConfiguration> eventConfigs = (new List<EventConfiguration>()).Concat(procedure.EventConfigurations ?? new List<EventConfiguration>());

            // Local function; C# lets the loops above call it before its declaration. It stores
            // the prefix-free form, as the player-based overload does for language IDs.
            void AddLanguageKey(string key)
            {
                if (!string.IsNullOrEmpty(key))
                {
                    usedVoiceKeys.Add(ProcedureIDSet.RemovePrefix(key));
                }
            }

            void AddActionsFromOperations(List<Operation> operations)
            {
                if (operations == null)
                {
                    return;
                }
                foreach (Operation op in operations)
                {
                    // Quiz operations add their text keys and still fall through to the action
                    // lists below.
                    if (op is QuizOperation quiz)
                    {
                        AddLanguageKey(quiz.QuestionID);
                        foreach (QuizAnswer answer in quiz.Answers)
                        {
                            AddIdsFromAnswers(answer);
                        }
                    }

                    AddActionsFromActionList(op.OnEnterActions);
                    AddActionsFromActionList(op.OnExitActions);

                    if (op is TransformOperation transformOperation)
                    {
                        AddActionsFromActionList(transformOperation.OnProgressActions);
                    }
                }
            }
            void AddIdsFromAnswers(QuizAnswer answer)
            {
                AddLanguageKey(answer.AnswerID);
                AddLanguageKey(answer.FeedbackID);
            }

            void AddActionsFromActionList(List<ConfigurationAction> actions)
            {
                if (actions == null)
                {
                    return;
                }
                // Actions are only gathered here. They are scanned for audio clips after all steps
                // and events have been walked.
                allActions.AddRange(actions);
            }

            //optional event groups
            IEnumerable<EventConfiguration> eventList = procedure.EventGroups?.SelectMany((EventGroup g) => g.Events) ?? new List<EventConfiguration>();

            // Covers both top-level event configurations and the events inside event groups.
            foreach (EventConfiguration eventConfig in eventConfigs.Concat(eventList).ToList<EventConfiguration>())
            {
                AddActionsFromActionList(eventConfig.OnEnterActions);

                AddActionsFromOperations(eventConfig.ActivateOperations);
                AddActionsFromActionList(eventConfig.OnActivateActions);

                AddActionsFromOperations(eventConfig.DeactivateOperations);
                AddActionsFromActionList(eventConfig.OnDeactivateActions);
                AddActionsFromActionList(eventConfig.OnExitActions);

                foreach (EventStep eventStep in eventConfig.Steps)
                {
                    AddActionsFromOperations(eventStep.Operations);
                    AddActionsFromActionList(eventStep.AfterActions);
                }
            }

            // Used (possible) voice files require some special handling
            foreach (ConfigurationAction action in allActions)
            {
                if (action is AudioConfigurationAction audioAction)
                {
                    if (!string.IsNullOrEmpty(audioAction.ClipName))
                    {
                        // Clip names are added unchanged, without prefix removal.
                        usedVoiceKeys.Add(audioAction.ClipName);
                    }
                }
            }

            foreach (AudioContentConfiguration audio in procedure.Sounds)
            {
                // Sounds generated from text count under their prefix-free UID; other sounds count
                // under their FileName as given.
                usedVoiceKeys.Add(audio.GenerateFromText ? ProcedureIDSet.RemovePrefix(audio.UID) : audio.FileName);
            }

            return usedVoiceKeys;
        }

        /// <summary>
        /// Compares the disk files with both dictionaries under the semaphore. Example: voice text
        /// {a:"Hi", b:"Yo"}, cache {a:"Hi", b:"Hey"} and files a.ogg, c.ogg give missing {b:"Yo"}
        /// and unused {c}. Missing compares texts only, so a matching key whose file is gone is not
        /// listed. All three results are null on failure.
        /// </summary>
        public async Task<(List<string>, Dictionary<string, string>, Dictionary<string, string>)> GetVoiceFiles()
        {
            await _semaphore.WaitAsync();
            try
            {
                if (_voiceText == null)
                {
                    RefreshFromDisk();
                }
                if (_voiceText == null || _cacheText == null)
                {
                    return (null, null, null);
                }

                Dictionary<string, string> missing = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                Dictionary<string, string> unused = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                List<string> voiceFiles = FindVoiceFiles(_voiceFolderPath);
                foreach (string voiceFile in voiceFiles)
                {
                    // Starts with every file and then removes each one that has a voice text key.
                    unused.Add(voiceFile, "");
                }

                foreach ((string id, string text) in _voiceText)
                {
                    unused.Remove(id);
                    if (_cacheText.TryGetValue(id, out string cachedText))
                    {
                        if (cachedText != text)
                        {
                            missing.Add(id, text);
                        }
                    }
                    else
                    {
                        missing.Add(id, text);
                    }
                }

                return (voiceFiles, missing, unused);
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to get voices files: " + e);
                return (null, null, null);
            }
            finally
            {
                _semaphore.Release();
            }

        }

        /// <summary>
        /// Runs GetVoiceFiles and then the overload below one after the other. Each takes and
        /// releases the one-slot semaphore, and SemaphoreSlim is not reentrant, so nesting the two
        /// calls would wait forever.
        /// </summary>
        public async Task GenerateAndSaveChangedText(Action<float> progressCallback = null)
        {
            (List<string> voiceFiles, Dictionary<string, string> missing, Dictionary<string, string> unused) = await GetVoiceFiles();
            await GenerateAndSaveChangedText(voiceFiles, missing, unused, progressCallback);
        }

        public async Task GenerateAndSaveChangedText(List<string> files, Dictionary<string, string> missing, Dictionary<string, string> unused, Action<float> progressCallback = null)
        {
            // A null list means GetVoiceFiles failed, so nothing is generated or saved.
            if (files == null)
            {
                return;
            }
            await _semaphore.WaitAsync();
            try
            {

                // Saves the voice text before generating, so the saved texts match what the audio
                // is made from.
                ProcedureFileUtils.SaveSpeechDictionary(_voiceTextFilePath, _voiceText);

                int missingCount = missing.Count;
                int converted = 0;
                foreach (KeyValuePair<string, string> kvp in missing)
                {
                    Debug.Log("Updating changed speech " + converted + "/" + missingCount + ": " + kvp.Key);

                    bool repeat = true;
                    // Auto retry until success or skip
                    do
                    {
                        // Loops on the same entry until UpdateSpeech succeeds or the user picks
                        // one of the skip options.
                        string error = await UpdateSpeech(kvp.Key, kvp.Value);
                        if (error == null)
                        {
                            repeat = false;
                            continue;
                        }
                        else
                        {
                            string text = kvp.Value ?? "";
                            // Texts over 50 characters are cut to 47 plus "...", so the popup
                            // shows at most 50 characters of the text.
                            if (text.Length > 50)
                            {
                                text = text.Substring(0, 47) + "...";
                            }

                            int answer_buttonIndex = await MonoSingleton<PopupManager>.Instance.CallRequestPopupAsync(
                                 new RequestPopupSettings
                                 {
                                     Header = "Failed to generate audio",
                                     Message = $"The text \n\"{text}\"\nfailed to generate audio.",
                                     MessageType = PopupManager.MessageType.Error,
                                     BlockingBackgroundSettings = new BlockingBackgroundSettings
                                     {
                                         DisplayBlockingBackground = true
                                     },
                                     Buttons = new List<PopupButton>
                                     {
                                         new PopupButton("Retry", null, StylableButton.ColorTheme.Blue),
                                         new PopupButton("Skip", null, StylableButton.ColorTheme.Blue),
                                         new PopupButton("Always skip this text", null, StylableButton.ColorTheme.Blue)
                                     }
                                 }
                                );

                            // Index 0 (Retry), and any other value, leaves repeat true, so the
                            // same entry is tried again.
                            if (answer_buttonIndex == 1 /*Skip*/)
                            {
                                // A plain skip leaves the cache unchanged, so the entry is listed
                                // as missing again on the next run.
                                repeat = false;
                            }
                            else if (answer_buttonIndex == 2 /*Always Skip*/)
                            {
                                MarkTextAsUpdated(kvp.Key, kvp.Value); //prevents showing the same message for this sample
                                repeat = false;
                            } // else Retry
                        }
                    } while (repeat);

                    converted++;

                    // missingCount cannot be zero here, because the loop body only runs for
                    // entries of missing. For example, finishing the third of four entries reports
                    // 0.75.
                    progressCallback?.Invoke((float)converted / missingCount);
                    // Lets other work, such as the next frame, run between entries.
                    await Task.Yield();
                }
                // Persists the cache entries set by UpdateSpeech and by "Always skip". If an
                // exception ends the loop, those entries stay in memory only.
                ProcedureFileUtils.SaveSpeechDictionary(_cacheTextFilePath, _cacheText);
                return;
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to generate all new text: " + e);
                return;
            }
            finally
            {
                _semaphore.Release();
            }        

        }
        /// <summary>
        /// Returns the path only; the file may not exist.
        /// </summary>
        public string GetVoicePathForKey(string key)
        {
            return Path.Combine(_voiceFolderPath, key + ".ogg");
        }
        /// <summary>
        /// Returns the key's .ogg path. Audio is generated when there is no cache entry, the cached
        /// text differs, the file is missing, or forceRefresh is set. The token only cancels the
        /// semaphore wait; a cancellation throws before the try, so Release is never called for a
        /// slot that was not taken.
        /// </summary>
        public async Task<(string voicePath, bool didRefresh, string error)> UpdateAndGetAudioPath(string key, string text, CancellationToken cancellationToken, bool forceRefresh = false)
        {
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                string voicePath = Path.Combine(_voiceFolderPath, key + ".ogg");

                bool didRefresh = false;
                if ((!_cacheText.TryGetValue(key, out string cacheText) || cacheText != text || !File.Exists(voicePath)) || forceRefresh)
                {
                    // When the cached text matches and no refresh is forced, a same-named file in
                    // the Sounds folder is copied in instead of generating new audio. didRefresh
                    // is reported as true in that case.
                    if (cacheText == text && !forceRefresh)
                    {
                        string sharedVoicePath = Path.Combine(_audioFolderPath, key + ".ogg");
                        if (File.Exists(sharedVoicePath))
                        {
                            File.Copy(sharedVoicePath, voicePath);
                            _bundle.AddFileToDictionary(voicePath, false);
                            return (voicePath, true, null);
                        }
                    }

                    string error = await UpdateSpeech(key, text);
                    if (error != null)
                    {
                        Debug.LogError("Could not update speech audio for key " + key);
                        // A failed generation gives a null path with didRefresh true and the error
                        // text.
                        return (null, true, error);
                    }

                    // UpdateSpeech changed the cache in memory only; this saves it.
                    ProcedureFileUtils.SaveSpeechDictionary(_cacheTextFilePath, _cacheText);

                    _bundle.AddFileToDictionary(voicePath, false);

                    didRefresh = true;
                }
                return (voicePath, didRefresh, null);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Moves both texts of oldKey to newKey and saves both files; values in newKeyInfo replace
        /// the moved texts. A null or empty newKey only removes oldKey. A null or unknown oldKey
        /// gives newKey empty texts unless newKeyInfo supplies them. The voice file is not renamed.
        /// </summary>
        public void RenameKeyAndMaybeChangeValue(string oldKey, string newKey, KeyInfo newKeyInfo = null)
        {
            string mainText = "";
            string cacheText = "";

            // Set MainValue
            if (_voiceText != null)
            {
                // Note: This also gets called for adding new VoiceDescriptions therefore the oldKey might be null or non existent
                if (oldKey != null && _voiceText.TryGetValue(oldKey, out mainText))
                {
                    _voiceText.Remove(oldKey);
                }
                else
                {
                    // A failed TryGetValue left mainText null, so an empty text is stored instead.
                    mainText = "";
                }

                if(!string.IsNullOrEmpty(newKey))
                {
                    // Falls back to the moved text only when newKeyInfo or its MainValue is null;
                    // an empty MainValue still replaces it.
                    _voiceText[newKey] = newKeyInfo?.MainValue ?? mainText;
                }
                ProcedureFileUtils.SaveSpeechDictionary(_voiceTextFilePath, _voiceText);
            }

            // Set CacheValue
            if (_cacheText != null)
            {
                // Note: This also gets called for adding new VoiceDescriptions therefore the oldKey might be null or non existent
                if (oldKey != null && _cacheText.TryGetValue(oldKey, out cacheText))
                {
                    _cacheText.Remove(oldKey);
                }
                else
                {
                    cacheText = "";
                }

                if (!string.IsNullOrEmpty(newKey))
                {
                    _cacheText[newKey] = newKeyInfo?.CacheValue ?? cacheText;
                }
                ProcedureFileUtils.SaveSpeechDictionary(_cacheTextFilePath, _cacheText);
            }
        }

        /// <summary>
        /// Snapshot returned by GetKeyInfo. RenameKeyAndMaybeChangeValue reads only MainValue and
        /// CacheValue from it.
        /// </summary>
        public class KeyInfo
        {
            public string BundleName;
            public string Key;

            public string MainValue;
            public string CacheValue;

            public string FilePath; //readonly, don't change this one
        }

        /// <summary>
        /// Fetches the voice catalog JSON through the storage manager. An HTTP error is logged and
        /// returned as text together with a null list.
        /// </summary>
        public static async Task<(List<VoiceDescription> voices, string error)> ListVoices()
        {
            (string jsonString, SynergyHttpError error) = await CommonSetupScript.StaticReference.ContentSystemManager.StorageManager.RunVoiceListRequest();
            if (error != null)
            {
                Debug.LogError("Failed to list voices: " + error);
                return (null, error.ToString());
            }

            List<VoiceDescription> voiceList = JsonHelper.FromJson<List<VoiceDescription>>(jsonString);
            return (voiceList, null);
        }


        /// <summary>
        /// Generates audio for text using the locale from CountryCodeSpeech and the voice from
        /// LanguageSetting, then converts it to &lt;key&gt;.ogg in the Voice folder. On success it
        /// updates the cache entry in memory and tells the current procedure player's loader about
        /// the file. Returns null on success or the error text; a current procedure viewer must
        /// exist.
        /// </summary>
        private async Task<string> UpdateSpeech(string key, string text)
        {
            Debug.Log("Trying to update text to speech " + text + " for key " + key);

            string lang_code = LanguageSetting?.Voice;
            (byte[] tempData, string error) = await TextToSpeechWrapper.TextToSpeech(text, CountryCodeSpeech, lang_code);
            if (error != null)
            {
                return error;
            }

            string tempFolder = Path.Combine(Application.temporaryCachePath, "TempAudio");
            Directory.CreateDirectory(tempFolder);
            // The GUID keeps temp names unique when the same key is generated more than once.
            string tempPath = Path.Combine(tempFolder, key + Guid.NewGuid().ToString() + ".raw");
            string outputFile = Path.Combine(_voiceFolderPath, key + ".ogg");

            // An empty response is replaced by 16 zero bytes so the converter still receives
            // input.
            if(tempData.Length == 0)
            {
                Debug.Log("Text To speech returned empty answer for key " + key);
                tempData = new byte[16];
                for(int i = 0; i < tempData.Length; i++)
                {
                    tempData[i] = 0;
                }
            }

            await File.WriteAllBytesAsync(tempPath, tempData);
            Debug.Log("Speech Tempdata written to " + tempPath);

            try
            {
                error = await TextToSpeechWrapper.ConvertRawToOgg(tempPath, outputFile);
            }
            finally
            {
                //Cleanup all generated files even if we throw
                try
                {
                    // Deletion errors are ignored so that the caller sees the conversion's own
                    // result or exception.
                    File.Delete(tempPath);
                }
                catch (Exception) { }
            }
            if(error != null)
            {
                Debug.LogError(error);
                return error;
            }

            // Set only after a successful conversion, so a failed key stays listed as missing.
            _cacheText[key] = text;

            Debug.Log("Updated " + key + " to " + text);

            var state = SynergyStateManager.GetSingleton<ProcedureManagerState>();
            state.CurrentProcedureViewer.GetProcedurePlayer().LocalizedLoader.UpdateSpeechFilePath(key, _languagePath, outputFile);

            return null;
        }

        /// <summary>
        /// Changes memory only; the next cache save persists it. GetVoiceFiles then treats the key
        /// as up to date even though no audio was made.
        /// </summary>
        public void MarkTextAsUpdated(string key, string text)
        {
            _cacheText[key] = text;
        }

        private List<string> FindVoiceFiles(string voicePath)
        {
            string[] files = Directory.GetFiles(voicePath, "*.ogg");
            List<string> ids = new List<string>();
            foreach(string file in files)
            {
                // Returns bare file names, which equal the dictionary keys.
                ids.Add(Path.GetFileNameWithoutExtension(file));
            }
            return ids;
        }

        /// <summary>
        /// Fills LanguageSetting.Voice from the voice text's "voice" entry when no voice is set,
        /// and returns true only when it assigned one. LanguageSetting must be non-null.
        /// </summary>
        public bool TryToGetDefaultVoice()
        {
            if (LanguageSetting.Voice == null)
            {
                //Only happens when receiving data from old servers
                string voice = null;
                bool voiceFileExists = _voiceText != null && _voiceText.TryGetValue("voice", out voice);
                voice = voiceFileExists ? voice : null;
                if (voice != null)
                {
                    LanguageSetting.Voice = voice;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// "en_US" gives "us"; a locale without '_' gives null.
        /// </summary>
        public static string GetCountry(string locale)
        {
            if (locale == null)
            {
                return null;
            }
            string[] components = locale.ToLower().Split('_');
            if (components.Length > 1)
            {
                return components[1];
            }
            return null;
        }

        /// <summary>
        /// Example: "Say &lt;break time='1s'/&gt;hi" becomes "Say hi". A '&lt;' with no later
        /// '&gt;' is removed on its own, because end then falls back to start + 1. Null or blank
        /// input gives "".
        /// </summary>
        public static string RemoveMarkupFromVoiceText(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return "";

            while (str.Contains("<"))
            {
                int start = str.IndexOf("<");
                int end = Mathf.Max(start + 1, str.IndexOf(">", start) + 1);
                str = str.Remove(start, end - start);
            }
            str = ProcedureLanguageData.XMLToVisualText(str); // remove some (not all) xml entities
            return str;
        }
    }
}
