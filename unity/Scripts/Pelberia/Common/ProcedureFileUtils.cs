using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.Tags;
using BelvoTo.InternalBackend;
using BelvoTo.UnityUtil;
using Modules.BackendConnection.FileUpload;
using Newtonsoft.Json;
using Pelberia.Common.Procedures;
using SynergyXR.ContentProcessingModule.ContentMetadata;
using UnityEngine;

namespace Pelberia.Common
{
    /// <summary>
    /// A procedure's files: the .sxrp file (the procedure as indented JSON) with its .metadata and
    /// thumbnail beside it, its speech dictionaries, content files fetched from the workspace for
    /// import, and its language bundles (.langzip) kept in the workspace.
    /// </summary>
    public static class ProcedureFileUtils
    {
        public const string LanguageFileTag = "|sxr|procedurelanguage";
        private const string ProcedureTagPrefix = "|sxr|procedure:";
        private const string LanguageTagPrefix = "|sxr|language:";

        private static StorageManager _storageManager;
        private static FileUploader _fileUploader;

        public static void Init(StorageManager storageManager, FileUploader fileUploader)
        {
            _storageManager = storageManager;
            _fileUploader = fileUploader;
        }

        public static byte[] SerializeFileProcedure(Procedure procedure)
        {
            if (procedure == null)
                return null;
            return Encoding.UTF8.GetBytes(JsonHelper.ToJson(procedure, true));
        }

        public static Procedure DeserializeProcedure(byte[] data)
        {
            return data == null ? null : Procedure.DeserializeProcedure(Encoding.UTF8.GetString(data));
        }

        /// <summary>The procedure in the file, and the file's write time; an unreadable file gives an error instead.</summary>
        public static async Task<(Procedure, SynergyHttpError, DateTime)> LoadProcedure(string filePath)
        {
            if (!File.Exists(filePath))
                return (null, new SynergyHttpError(System.Net.HttpStatusCode.NotFound, "No procedure file at " + filePath), default);
            var writeTime = File.GetLastWriteTime(filePath);
            var procedure = DeserializeProcedure(await File.ReadAllBytesAsync(filePath));
            if (procedure == null)
                return (null, new SynergyHttpError(System.Net.HttpStatusCode.UnprocessableEntity, "Could not read the procedure in " + filePath), writeTime);
            return (procedure, null, writeTime);
        }

        /// <summary>
        /// Writes the procedure to its file (through a temp file, so a failed write leaves the old
        /// one), and its metadata beside it when given; onFinished gets the file's new write time.
        /// </summary>
        public static async Task<(bool, SynergyHttpError)> SaveProcedureAsync(Procedure procedure, ProcedureMetadata metadata, string filePath,
            Action<DateTime> onFinished = null)
        {
            var data = SerializeFileProcedure(procedure);
            if (data == null)
                return (false, new SynergyHttpError(System.Net.HttpStatusCode.BadRequest, "No procedure to save"));
            try
            {
                var tempPath = filePath + ".saving";
                await File.WriteAllBytesAsync(tempPath, data);
                File.Move(tempPath, filePath, true);
                if (metadata != null)
                {
                    var json = JsonHelper.ToJson<Metadata>(metadata, true, TypeNameHandling.Auto, NullValueHandling.Include);
                    await File.WriteAllTextAsync(Path.ChangeExtension(filePath, ".metadata"), json);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return (false, new SynergyHttpError(System.Net.HttpStatusCode.InternalServerError, "Could not save " + filePath + ": " + e.Message));
            }
            onFinished?.Invoke(File.GetLastWriteTime(filePath));
            return (true, null);
        }

        /// <summary>The thumbnail the editor took for the procedure (thumbnail.jpg in its folder), or null.</summary>
        public static byte[] GetProcedureThumbnailFromDisk(string procedureFilePath)
        {
            if (string.IsNullOrEmpty(procedureFilePath))
                return null;
            var thumbnailPath = Path.Combine(Path.GetDirectoryName(procedureFilePath) ?? "", "thumbnail.jpg");
            return File.Exists(thumbnailPath) ? File.ReadAllBytes(thumbnailPath) : null;
        }

        /// <summary>The workspace file's title and memory estimate taken from the procedure, before it is uploaded again.</summary>
        public static BackendFileInfo UpdateFileInfoWithProcedureData(BackendFileInfo fileInfo, Procedure procedure)
        {
            if (fileInfo == null || procedure == null)
                return fileInfo;
            fileInfo.MetaData ??= new CustomMetaData();
            fileInfo.MetaData.Title = procedure.Title;
            fileInfo.MetaData.MemoryUsage = Math.Max(procedure.MemoryUsageInitial, procedure.MemoryUsagePeak);
            return fileInfo;
        }

        /// <summary>A speech dictionary (speech id to text, ids compared ignoring case); throws when the file is missing or broken.</summary>
        public static Dictionary<string, string> ReadSpeechDictionary(string filePath)
        {
            var read = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(filePath));
            return new Dictionary<string, string>(read ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
        }

        public static void SaveSpeechDictionary(string filePath, Dictionary<string, string> dictionary)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, JsonConvert.SerializeObject(dictionary ?? new Dictionary<string, string>(), Formatting.Indented));
        }

        /// <summary>A workspace file fetched and copied to a temp folder under its own name, ready to import; null and the error when it can't be had.</summary>
        public static async Task<(string result, SynergyHttpError error)> DownloadContentFileToTemp(BackendFileInfo file)
        {
            if (_storageManager == null || file == null)
                return (null, new SynergyHttpError(System.Net.HttpStatusCode.NotFound, "No storage to download from"));
            var (cachedPath, error) = await _storageManager.DownloadToCacheAsync(file);
            if (cachedPath == null)
                return (null, error);
            var tempFolder = ProcedureContentUtility.GetEmptyTempPath();
            Directory.CreateDirectory(tempFolder);
            var name = Path.GetFileNameWithoutExtension(BelvoTo.Utilities.FileUtil.GetSafeFilename(file.GetDisplayTitle()));
            if (string.IsNullOrEmpty(name))
                name = file.id;
            var tempPath = Path.Combine(tempFolder, name + Path.GetExtension(cachedPath));
            File.Copy(cachedPath, tempPath, true);
            return (tempPath, null);
        }

        /// <summary>Uploads a language bundle (.langzip) of the procedure, in place of the one kept for that language if there is one.</summary>
        public static async Task<bool> UploadLanguageFile(string languageCode, string filePath, string procedureId, string procedureShortName,
            Action<UploadStatus, float> progress = null)
        {
            if (_fileUploader == null)
                return false;
            var existing = await FindLanguageFile(languageCode, procedureId);
            var tags = new List<string> { LanguageFileTag, ProcedureTagPrefix + procedureId, LanguageTagPrefix + languageCode };
            var (uploaded, error) = await _fileUploader.UploadFileAsync(filePath, $"{procedureShortName}.{languageCode}.langzip", tags, existing, progress);
            if (error != null)
                Debug.LogError($"[ProcedureFileUtils] Uploading the {languageCode} bundle of {procedureShortName} failed: {error}");
            return uploaded != null;
        }

        /// <summary>The language bundle of the procedure fetched to the cache (its path), or null and why.</summary>
        public static async Task<(string, SynergyHttpError)> DownloadLanguageFile(string languageCode, string procedureId, string procedureShortName,
            bool sharedReadOnly)
        {
            if (_storageManager == null)
                return (null, new SynergyHttpError(System.Net.HttpStatusCode.NotFound, "No storage to download from"));
            var file = await FindLanguageFile(languageCode, procedureId);
            if (file == null)
                return (null, new SynergyHttpError(System.Net.HttpStatusCode.NotFound, $"No {languageCode} bundle of {procedureShortName}"));
            return await _storageManager.DownloadToCacheAsync(file);
        }

        private static async Task<BackendFileInfo> FindLanguageFile(string languageCode, string procedureId)
        {
            var (files, _) = await _storageManager.ListFilesAsync(new[] { LanguageFileTag });
            return files?.Where(f => f.tags != null && f.tags.Contains(ProcedureTagPrefix + procedureId) && f.tags.Contains(LanguageTagPrefix + languageCode))
                .OrderByDescending(f => f.lastModifiedWithTime)
                .FirstOrDefault();
        }
    }
}
