/*
 * Keeps a folder of localized content files indexed so callers can find a file by its short name
 * and content type, and keeps that index in step as files are added, renamed, moved or deleted.
 * The constructor builds two lookup tables from a fixed list of content groups: one by group id
 * and one by file extension. RefreshDictionaries rebuilds everything from disk, and the Add,
 * Remove, Rename and UpdateFilePath methods change entries one at a time. Each group maps short
 * name to full path, while _fileToGroup maps full path back to its group, so every change has to
 * update both. Files in the wrong folder and files whose names clash are moved on disk, together
 * with their .metadata and .thumbnail sidecar files.
 */
using Newtonsoft.Json;
using SynergyXR.ContentProcessingModule.ContentMetadata;
using Pelberia.Common.PerformanceReport;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using BelvoTo.Utilities;

namespace Pelberia.Common.Procedures
{
    public class LocalizedBundle
    {
        /// <summary>
        /// Unknown has no content group, so GetSubFolderName and GetGroup both return null for it.
        /// </summary>
        public enum ContentGroupId
        {
            Unknown,
            Model,
            Image,
            Audio,
            Video,
            Voice,
        }

        /// <summary>
        /// Subdirectories that hold content of different types
        /// </summary>
        public static readonly string[] AllSubFolders = { SubFolderImages, SubFolderModels, SubFolderSounds, SubFolderVideos, SubFolderVoice };

        /// <summary>
        /// Top-level folder that duplicates are moved into; because it is also ignored, files
        /// parked there are never indexed again.
        /// </summary>
        public static readonly string CleanupDir = "Found during Cleanup";
        public static readonly HashSet<string> IgnoredDirectories = new HashSet<string>() { CleanupDir };
        /// <summary>
        /// Sidecar and speech files are left out of the content index; .sxrv files are still read
        /// as speech dictionaries during a refresh.
        /// </summary>
        public static readonly HashSet<string> IgnoredExtensions = new HashSet<string>() { ".sxrv", ".cache", ".metadata", ".thumbnail" };
        public static readonly HashSet<string> IgnoredFilenames = new HashSet<string>() { ".DS_Store" };

        /// <summary>
        /// One content type with its bundle subfolder and accepted extensions; Dict maps short name
        /// (file name without extension) to full path.
        /// </summary>
        public class ContentGroup
        {
            public ContentGroupId Id { get; }

            /// <summary>
            /// Case-insensitive, so "Door" and "door" count as the same name, and only one of them
            /// can be indexed per group.
            /// </summary>
            public Dictionary<string, string> Dict =
                new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

            public string[] Extensions = new string[0];
            public string SubDir;

            public ContentGroup(ContentGroupId id, string subDir, params string[] extensions)
            {
                Extensions = extensions;
                SubDir = subDir;
                Id = id;
            }

            public void Clear()
            {
                Dict.Clear();
            }

            public List<string> GetShortNames()
            {
                return Dict.Keys.ToList();
            }
        }

        public const string CommonBundleName = "common";
        public const string SubFolderImages = "Images";
        public const string SubFolderModels = "Models";
        public const string SubFolderSounds = "Sounds";
        public const string SubFolderVideos = "Videos";
        public const string SubFolderVoice = "Voice";

        readonly string _bundlePath;
        /// <summary>
        /// The order matters: .ogg belongs to both Audio and Voice, and a file outside either
        /// folder falls back to the first group, Sounds.
        /// </summary>
        private List<ContentGroup> _contentGroups = new List<ContentGroup>
        {
            new ContentGroup(ContentGroupId.Audio, "Sounds", ".ogg"),
            new ContentGroup(ContentGroupId.Voice, "Voice", ".ogg"),
            new ContentGroup(ContentGroupId.Video, "Videos", ".mp4"),
            new ContentGroup(ContentGroupId.Model, "Models", ".glb"),
            new ContentGroup(ContentGroupId.Image, "Images", ".png", ".jpg", ".jpeg")
        };

        Dictionary<ContentGroupId, ContentGroup> _groups =
            new Dictionary<ContentGroupId, ContentGroup>();

        /// <summary>
        /// Reverse index from full path to group; AddFileToDictionary treats a path already present
        /// here as already indexed.
        /// </summary>
        Dictionary<string, ContentGroup> _fileToGroup =
            new Dictionary<string, ContentGroup>(System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Built by the constructor; every extension is lowercase here, and callers look it up with
        /// a lowercased extension.
        /// </summary>
        Dictionary<string, List<ContentGroup>> _extToGroups =
            new Dictionary<string, List<ContentGroup>>(System.StringComparer.OrdinalIgnoreCase);

        Dictionary<string, string> _speechDictionary =
            new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, string> SpeechDictionary => _speechDictionary;

        public string Name { get; }

        public string BundlePath => _bundlePath;

        public ProcedureLanguageData LanguageData;

        public static string GetSubFolderName(ContentGroupId groupId)
        {
            switch (groupId)
            {
                case ContentGroupId.Audio: return SubFolderSounds;
                case ContentGroupId.Video: return SubFolderVideos;
                case ContentGroupId.Image: return SubFolderImages;
                case ContentGroupId.Model: return SubFolderModels;
                case ContentGroupId.Voice: return SubFolderVoice;
                default: return null;
            }
        }

        /// <summary>
        /// Creates the bundle folder if needed and takes Name from its last path segment, so "…/de"
        /// gives "de". The indexes stay empty until RefreshDictionaries or AddFileToDictionary
        /// runs.
        /// </summary>
        public LocalizedBundle(string bundlePath)
        {
            this._bundlePath = bundlePath;
            if (!Directory.Exists(this._bundlePath))
            {
                Directory.CreateDirectory(this._bundlePath);
            }

            Name = Path.GetFileNameWithoutExtension(this._bundlePath);
            foreach (ContentGroup g in _contentGroups)
            {
                _groups[g.Id] = g;
                foreach (string extension in g.Extensions)
                {
                    if (!_extToGroups.TryGetValue(extension, out List<ContentGroup> l))
                    {
                        l = new List<ContentGroup>();
                        _extToGroups.Add(extension, l);
                    }

                    l.Add(g);
                }
            }
        }

        /// <summary>
        /// Removes file (by file path) from all dictionaries.
        /// Call this method e.g. when file is deleted.
        /// </summary>
        /// <param name="filePath"></param>
        public bool RemoveFileFromDictionary(string filePath)
        {
            // An untracked path is only logged and still returns true; false means another file
            // with the same short name owns the group entry.
            if (_fileToGroup.TryGetValue(filePath, out ContentGroup g))
            {
                _fileToGroup.Remove(filePath);
                string name = Path.GetFileNameWithoutExtension(filePath).ToLower();
                if (g.Dict.TryGetValue(name, out string path))
                {
                    // Full paths are compared ignoring case, so "a.png" and "a.jpg" in Images
                    // share the key "a", and removing one leaves the other's entry in place.
                    if (Path.GetFullPath(filePath).ToLower() != Path.GetFullPath(path).ToLower())
                    {
                        // e.g. if multiple files with same name but different extensions exist
                        Debug.Log("Could not remove " + filePath + " from dictionary. Same name used for " + path);
                        return false;
                    }
                    else
                    {
                        g.Dict.Remove(name);
                    }
                }
            }
            else
            {
                Debug.Log("Could not find group for " + filePath);
            }

            return true;
        }

        /// <summary>
        /// Adds file (by file path) to all dictionaries.
        /// Call this method e.g. when file is added.
        /// </summary>
        /// <param name="filePath"></param>
        public bool AddFileToDictionary(string filePath, bool cleanUpDuplicates = false)
        {
            // A path already indexed is a no-op success, so a repeated call never files the same
            // path twice.
            if (_fileToGroup.ContainsKey(filePath))
            {
                return true;
            }
            string extension = Path.GetExtension(filePath).ToLower();
            string shortName = Path.GetFileNameWithoutExtension(filePath);

            string subDir = GetSubDir(filePath);

            if (_extToGroups.TryGetValue(extension, out List<ContentGroup> l))
            {
                bool correctFolderMissing = false;
                // The group is chosen by the file's top-level folder. For example, "Voice/x.ogg"
                // picks Voice, while "x.ogg" at the bundle root matches no group, so the first
                // .ogg group (Audio) is used.
                ContentGroup g = l.FirstOrDefault(g => g.SubDir.ToLower() == subDir?.ToLower());
                if (g == null)
                {
                    correctFolderMissing = true;
                    g = l[0];
                }

                // A name clash in the chosen group rejects the new file. With cleanUpDuplicates
                // the new file, not the existing one, is moved to the cleanup folder.
                if (g.Dict.TryGetValue(shortName, out string existing))
                {
                    if (cleanUpDuplicates == true)
                    {
                        MoveToCleanup(filePath);
                    }
                    else
                    {
                        Debug.LogError("Can't add " + filePath + " to dictionary. Same name used for " + existing);
                    }
                    return false;
                }

                // A file in the wrong folder is moved into its group's subfolder under the same
                // name, e.g. "x.ogg" → "<bundle>/Sounds/x.ogg". A file already sitting at that
                // target is moved to cleanup first, but only when cleaning up.
                if (correctFolderMissing)
                {
                    string newPath = Path.Combine(this._bundlePath, g.SubDir, shortName) + extension;
                    if (File.Exists(newPath))
                    {
                        if (cleanUpDuplicates)
                        {
                            MoveToCleanup(newPath);
                        }
                    }

                    MoveFileAndMetadata(filePath, newPath);
                    filePath = newPath;
                }

                // The index stores the moved path, so both indexes point at the file's new
                // location.
                g.Dict[shortName] = filePath;
                _fileToGroup[filePath] = g;
                return true;
            }
            else
            {
                Debug.LogError("Unsupported extension: " + extension + " in " + filePath);
            }
            return false;
        }

        public void ChangeFileExtensionInDictionary(string newFilePath)
        {
            string extension = Path.GetExtension(newFilePath).ToLower();
            string subDir = GetSubDir(newFilePath);

            if (_extToGroups.TryGetValue(extension, out List<ContentGroup> l))
            {
                // Only files already inside a matching group folder are handled; any other
                // location returns without changing anything.
                ContentGroup g = l.FirstOrDefault(g => g.SubDir.ToLower() == subDir?.ToLower());
                if (g == null)
                {
                    return;
                }


                string shortName = Path.GetFileNameWithoutExtension(newFilePath).ToLower();
                string movedFilepath = newFilePath;
                // The entry with the same short name, which may have another extension, is removed
                // before the new path is written, so the name ends up pointing at the file that
                // exists now.
                if (g.Dict.TryGetValue(shortName, out string oldFilePath))
                {
                    RemoveFileFromDictionary(oldFilePath);
                }
                if (File.Exists(movedFilepath))
                {
                    g.Dict[shortName] = movedFilepath;
                    _fileToGroup[movedFilepath] = g;
                }

            }
        }

        /// <summary>
        /// Refreshes dictionary shortName > file path
        /// FileName only, w/o extension
        /// </summary>
        public void RefreshDictionaries(bool editMode)
        {
            // Everything is cleared before the folder is checked, so a missing bundle folder
            // leaves all indexes empty.
            _speechDictionary.Clear();

            foreach (ContentGroup g in _contentGroups)
            {
                g.Clear();
            }

            _fileToGroup.Clear();

            if (!Directory.Exists(_bundlePath))
            {
                Debug.LogWarning("BundlePath " + _bundlePath + " does not exist");
                return;
            }

            // A speech file named after the bundle takes priority; other .sxrv files are read only
            // when that file is missing.
            bool hasNormalDictionary = RefreshNormalDictionary();

            string[] files = Directory.GetFiles(_bundlePath, "*.*", SearchOption.AllDirectories);

            foreach (string filePath in files)
            {
                string extension = Path.GetExtension(filePath).ToLower();
                string fileName = Path.GetFileName(filePath);
                string subDir = GetSubDir(filePath);

                // The directory check sees only the top-level folder, so anything under the
                // cleanup folder is skipped at any depth. Files at the root have a null subfolder
                // and are not skipped.
                if (!IgnoredExtensions.Contains(extension) &&
                    !IgnoredFilenames.Contains(fileName) &&
                    !IgnoredDirectories.Contains(subDir))
                {
                    AddFileToDictionary(filePath, true);
                }

                try
                {
                    // The match is on the path text anywhere, not only the extension. When several
                    // files match, the last one read replaces the earlier dictionaries.
                    if (filePath.Contains(".sxrv"))
                    {
                        if (!hasNormalDictionary)
                        {
                            _speechDictionary = ProcedureFileUtils.ReadSpeechDictionary(filePath);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogError("[LocalizedBundle] Failed to parse Procedure voice json.");
                    Debug.LogException(e);
                }
            }

            // Language data is built only in edit mode and never for the shared "common" bundle.
            if (editMode && Name != CommonBundleName)
            {
                LanguageData = new ProcedureLanguageData(_bundlePath, Name, this);
            }
        }

        /// <summary>
        /// Returns the first folder below the bundle root, or null for files placed directly in the
        /// root. A path outside the bundle yields "..".
        /// </summary>
        string GetSubDir(string path)
        {
            string relativeFilePath = Path.GetRelativePath(_bundlePath, path);
            if (relativeFilePath.Contains(Path.DirectorySeparatorChar))
            {
                return relativeFilePath.Split(Path.DirectorySeparatorChar)[0]; // e.g. "Sounds/MySound.ogg" -> "Sounds"
            }

            return null;
        }

        bool MoveToCleanup(string duplicatePath)
        {
            // This method moves given file to sub dir "Found during cleanup" but the filename is guarded by 
            // padding with numbers to avoid name clash.

            if (!File.Exists(duplicatePath))
            {
                return false;
            }

            string cleanupDir = Path.Combine(this._bundlePath, CleanupDir);
            if (!Directory.Exists(cleanupDir))
            {
                Directory.CreateDirectory(cleanupDir);
            }
            string baseName = Path.GetFileNameWithoutExtension(duplicatePath);
            string extension = Path.GetExtension(duplicatePath).ToLower();
            int paddingInt = 0;
            string paddingStr = "";

            // Tries "name.ext", then "name1.ext", "name2.ext" and so on up to "name999.ext". If
            // all 1000 names are taken, it returns false and the file stays where it is.
            for (int i = 0; i < 1000; i++)
            {
                string candidateFilePath = Path.Combine(cleanupDir, baseName) + paddingStr + extension;
                if (!File.Exists(candidateFilePath))
                {
                    MoveFileAndMetadata(duplicatePath, candidateFilePath);
                    return true;
                }

                paddingInt++;
                paddingStr = paddingInt.ToString();
            }

            return false;
        }

        /// <summary>
        /// The sidecar files share the content file's base name, so they are moved by swapping
        /// extensions. The metadata is then rewritten to carry the new file name.
        /// </summary>
        void MoveFileAndMetadata(string oldPath, string newPath)
        {
            FileUtil.TryMoveFile(oldPath, newPath, false, false);
            FileUtil.TryMoveFile(Path.ChangeExtension(oldPath, ".metadata"), Path.ChangeExtension(newPath, ".metadata"), false, false);
            FileUtil.TryMoveFile(Path.ChangeExtension(oldPath, ".thumbnail"), Path.ChangeExtension(newPath, ".thumbnail"), false, false);
            UpdateMetadataName(newPath);
        }

        void UpdateMetadataName(string path)
        {
            try
            {
                // Read or write failures are only logged, so a move still counts as done even if
                // the metadata name is stale.
                Metadata metadata = MetadataUtil.ReadMetadataSync(path);
                metadata.ContentName = Path.GetFileName(path);
                MetadataUtil.WriteMetadataSync(metadata, path);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }


        /// <summary>
        /// Refreshes dictionary shortName > speech key
        /// For normal speech, the speech file is just a simple dictionary
        /// </summary>
        public bool RefreshNormalDictionary()
        {
            // The file is expected at "<bundle>/<Name>.sxrv", e.g. "de/de.sxrv".
            string normalDictionaryFile = Path.Combine(_bundlePath, Name + ".sxrv");
            if (File.Exists(normalDictionaryFile))
            {
                _speechDictionary = ProcedureFileUtils.ReadSpeechDictionary(normalDictionaryFile);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the file extension (e.g. ".jpg") and file path in the bundle
        /// By using type and GUID, we don't need to check which sub directory was used or with what file extension
        /// </summary>
        /// <param name="ext"></param>
        /// <param name="path"></param>
        /// <returns>False if not found.</returns>
        internal bool GetFilePath(string named_id, ContentGroupId groupId, out string ext, out string path)
        {
            ext = null;
            path = null;
            // named_id is matched ignoring case; ext is returned lowercase even when the file name
            // on disk is not.
            if (_groups.TryGetValue(groupId, out ContentGroup g))
            {
                if (g.Dict.TryGetValue(named_id, out path))
                {
                    ext = Path.GetExtension(path).ToLower();
                    return true;
                }
            }
            return false;
        }

        public string RenameFile(string oldId, string newId, string subFolder, string tempFile, ContentGroupId groupId)
        {
            if (string.IsNullOrEmpty(oldId))
            {
                return null;
            }

            Debug.Log("RenameFile bundle " + this.Name + " From " + (oldId ?? "NULL") + " to " + (newId ?? "NULL") + ", " + (tempFile ?? "NULL"));
            string lower_oldId = oldId.ToLower();
            string lower_newId = newId?.ToLower();
            ContentGroup g = _groups[groupId];

            string oldPath = null;


            // The old entry is removed from both indexes before any file is moved, so the later
            // AddFileToDictionary does not hit a name clash with it.
            if (g.Dict.Remove(lower_oldId, out oldPath))
            {
                Debug.Log("Removing old via oldPath " + oldPath);
                _fileToGroup.Remove(oldPath);
            }
            else if (string.IsNullOrEmpty(lower_oldId))
            {
                Debug.Log("OldId " + (lower_oldId ?? "NULL") + " not found in group " + groupId.ToString() + " dict " + g.Dict.Keys.ToList().ToStringList());

                Debug.Log("OldId empty ");
                oldPath = tempFile;
            }


            string movedFilePath = null;


            // An id with no indexed file and no existing temp file changes no files, but Voice
            // speech entries are still re-keyed below.
            if (oldPath != null && File.Exists(oldPath))
            {
                // A non-empty newId means rename: the file keeps its extension and goes to
                // "<bundle>/<subFolder>/<newId><ext>", then is indexed again. An empty newId means
                // delete: the file is parked at tempFile plus its extension and is not indexed.
                if (!string.IsNullOrEmpty(lower_newId))
                {
                    // rename needed
                    movedFilePath = Path.Combine(this._bundlePath, subFolder, newId + Path.GetExtension(oldPath));
                    Debug.Log("Moving from old " + oldPath + " to " + movedFilePath);

                    MoveFileAndMetadata(oldPath, movedFilePath);

                    AddFileToDictionary(movedFilePath, false);


                    // note: even if file already exists, we may still need a key to be added to dictionary
                }
                else
                {
                    // delete needed, just move to temp dir
                    Debug.Log("Moving from old " + oldPath + " to " + tempFile);
                    MoveFileAndMetadata(oldPath, tempFile + Path.GetExtension(oldPath));
                }
            }
            else
            {
                //the content is static/default and not in the importExport folder
                Debug.Log("No oldpath to move from " + (oldPath ?? "NULL"));
            }

            // Voice speech entries follow the rename: the text stored under oldId moves to newId,
            // or is dropped when newId is empty. If oldId had no entry, newId is mapped to null.
            if (subFolder == SubFolderVoice)
            {
                _speechDictionary.Remove(oldId, out string oldSpeech);
                if (!string.IsNullOrEmpty(newId))
                {
                    _speechDictionary[newId] = oldSpeech;
                }
            }

            // Null on delete, on early return and when nothing was moved; it is the new path only
            // after a rename.
            return movedFilePath;
        }

        public void UpdateFilePath(string key, ContentGroupId groupId, string outputFile)
        {
            if (_groups.TryGetValue(groupId, out ContentGroup g))
            {
                // The old path's reverse entry is dropped so that _fileToGroup never keeps a path
                // this key no longer points to.
                if (g.Dict.TryGetValue(key, out string old))
                {
                    _fileToGroup.Remove(old);
                }

                g.Dict[key] = outputFile;
                _fileToGroup[outputFile] = g;
            }
        }

        public ContentGroup GetGroup(ContentGroupId groupId)
        {
            if (_groups.TryGetValue(groupId, out ContentGroup g))
            {
                return g;
            }

            // Reached for ContentGroupId.Unknown, which has no group.
            return null;
        }
    }
}
