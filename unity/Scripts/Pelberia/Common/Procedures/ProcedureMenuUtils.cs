using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.DataManagement;
using BelvoTo.InternalBackend;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// The procedure menus' work with folders on this device: a procedure of the workspace fetched
    /// into a folder to edit (its file and its language bundles), a procedure read from a folder,
    /// and folder names that are free.
    /// </summary>
    public static class ProcedureMenuUtils
    {
        public class DownloadResult
        {
            public bool Success;
            public string Error;
            /// <summary>The procedure's file in the folder it was fetched to.</summary>
            public string Path;
        }

        private static StorageManager Storage => ContentSystemManager.Instance != null ? ContentSystemManager.Instance.StorageManager : null;

        /// <summary>The workspace procedure's file as JSON, or null when it can't be had.</summary>
        public static async Task<string> GetProcedureFileFromBackend(BackendFileInfo procedureFile)
        {
            var storage = Storage;
            if (storage == null || procedureFile == null)
                return null;
            var (bytes, error) = await storage.ReadFileBytesAsync(procedureFile);
            if (bytes == null)
            {
                Debug.LogWarning($"[ProcedureMenuUtils] {procedureFile.GetDisplayTitle()} could not be fetched: {error}");
                return null;
            }
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>Fetches the procedure into a new temp folder (as a template to start from).</summary>
        public static Task<DownloadResult> DownloadProcedureFromBackend(BackendFileInfo procedureFile)
        {
            return DownloadProcedureFromBackend(procedureFile, ProcedureContentUtility.GetEmptyTempPath());
        }

        /// <summary>
        /// Fetches the procedure into the folder: its file, named after its title, and each of its
        /// language bundles (common and one for each language) unpacked under data/.
        /// </summary>
        public static async Task<DownloadResult> DownloadProcedureFromBackend(BackendFileInfo procedureFile, string directory)
        {
            var json = await GetProcedureFileFromBackend(procedureFile);
            var procedure = json == null ? null : Procedure.DeserializeProcedure(json);
            if (procedure == null)
                return new DownloadResult { Error = $"The procedure {procedureFile?.GetDisplayTitle()} could not be fetched or read" };

            Directory.CreateDirectory(directory);
            var name = BelvoTo.Utilities.FileUtil.GetSafeFilename(Path.GetFileNameWithoutExtension(procedureFile.originalFileName ?? procedureFile.GetDisplayTitle()));
            var path = Path.Combine(directory, name + "." + FileUtilities.GetExtension(FileType.SynergyProcedure));
            await File.WriteAllTextAsync(path, json);

            var dataFolder = Path.Combine(directory, LocalizedLoader.DATA_PATH_NAME);
            Directory.CreateDirectory(dataFolder);
            var bundles = new[] { "common" }.Concat(procedure.Languages?.Select(l => l.Locale) ?? Enumerable.Empty<string>())
                .Where(l => !string.IsNullOrEmpty(l)).Distinct();
            foreach (var bundle in bundles)
            {
                var (zip, error) = await ProcedureFileUtils.DownloadLanguageFile(bundle, procedure.ID, name, procedureFile.sharedReadOnlyFile);
                if (zip == null)
                {
                    // A language may have no files of its own yet.
                    Debug.Log($"[ProcedureMenuUtils] No {bundle} bundle of {name}: {error}");
                    continue;
                }
                await Task.Run(() => LocalizedLoader.ExtractZipFile(zip, dataFolder, CancellationToken.None));
            }
            return new DownloadResult { Success = true, Path = path };
        }

        /// <summary>The procedure in the file, or null when it is missing or unreadable.</summary>
        public static Procedure GetProcedureLocally(string procedureFilePath)
        {
            try
            {
                return File.Exists(procedureFilePath) ? Procedure.DeserializeProcedure(File.ReadAllText(procedureFilePath)) : null;
            }
            catch (Exception e)
            {
                Debug.LogWarning($"[ProcedureMenuUtils] {procedureFilePath} could not be read: {e.Message}");
                return null;
            }
        }

        /// <summary>
        /// The folder path itself when it is free (or holds the procedure with that id already),
        /// else the first of "path 2", "path 3"… that is.
        /// </summary>
        public static string GetUniqueDirName(string path, string procedureId)
        {
            bool Usable(string candidate) =>
                !Directory.Exists(candidate) ||
                !Directory.EnumerateFileSystemEntries(candidate).Any() ||
                (!string.IsNullOrEmpty(procedureId) && Directory.EnumerateFiles(candidate, "*." + FileUtilities.GetExtension(FileType.SynergyProcedure))
                    .Any(file => GetProcedureLocally(file)?.ID == procedureId));
            if (Usable(path))
                return path;
            for (int i = 2; ; i++)
            {
                var candidate = $"{path} {i}";
                if (Usable(candidate))
                    return candidate;
            }
        }

        /// <summary>Empties the folder, keeping the folder itself.</summary>
        public static void ClearDirectory(string directory)
        {
            var folder = new DirectoryInfo(directory);
            if (!folder.Exists)
                return;
            foreach (var file in folder.GetFiles())
                file.Delete();
            foreach (var sub in folder.GetDirectories())
                sub.Delete(true);
        }
    }
}
