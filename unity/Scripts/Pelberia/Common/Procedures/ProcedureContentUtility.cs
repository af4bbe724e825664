using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BelvoTo.Utilities;
using Synergy.Modules.PopupSystem;
using SynergyXR.ContentProcessingModule.Types;
using SynergyXR.ContentProcessingModule.Util;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// File work behind the procedure editor's content: the temp folder where deleted and replaced
    /// files wait so undo can bring them back, placing new content in front of the camera, asking
    /// for a content file or a free content name, and processing a model or a thumbnail before it
    /// is imported.
    /// </summary>
    public class ProcedureContentUtility
    {
        /// <summary>Temp paths still held by undo records; such a path is only deleted when its last user lets go.</summary>
        private static readonly Dictionary<string, HashSet<object>> PathUsers = new Dictionary<string, HashSet<object>>();

        public static string TempDeletedFolder => Path.Combine(Application.temporaryCachePath, "ProcedureTempDeleted");

        /// <summary>A path in the temp folder that nothing uses yet, without an extension; the caller creates the file or folder.</summary>
        public static string GetEmptyTempPath()
        {
            Directory.CreateDirectory(TempDeletedFolder);
            string path;
            do
            {
                path = Path.Combine(TempDeletedFolder, Guid.NewGuid().ToString("N"));
            } while (File.Exists(path) || Directory.Exists(path));
            return path;
        }

        public static void RegisterPathUser(string path, object user)
        {
            if (string.IsNullOrEmpty(path))
                return;
            if (!PathUsers.TryGetValue(path, out var users))
                PathUsers[path] = users = new HashSet<object>();
            users.Add(user);
        }

        /// <summary>
        /// The record that parked a file is gone (dropped from the undo stack): the parked file or
        /// folder is deleted, unless another user registered for it still holds it.
        /// </summary>
        public static void CleanupTempFileUse(string path, object user = null)
        {
            if (string.IsNullOrEmpty(path))
                return;
            if (PathUsers.TryGetValue(path, out var users))
            {
                if (user != null)
                    users.Remove(user);
                if (users.Count > 0)
                    return;
                PathUsers.Remove(path);
            }
            DeletePath(path);
        }

        /// <summary>A new procedure was set up or the editor discarded: nothing can be undone any more, so every parked file goes.</summary>
        public static void ClearTempDeletedFiles()
        {
            PathUsers.Clear();
            if (Directory.Exists(TempDeletedFolder))
            {
                try
                {
                    Directory.Delete(TempDeletedFolder, true);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Could not clear the deleted procedure files: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Moves a file aside to the temp path. A sibling (the file's .metadata or .thumbnail) may
        /// be missing, which is no error.
        /// </summary>
        public static void MoveFileToTempDeleted(string path, string tempPath, bool sibling)
        {
            if (!CheckSource(path, sibling))
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(tempPath));
            File.Delete(tempPath);
            File.Move(path, tempPath);
        }

        public static void RestoreFileFromTempDeleted(string tempPath, string path, bool sibling)
        {
            if (!CheckSource(tempPath, sibling))
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Delete(path);
            File.Move(tempPath, path);
        }

        /// <summary>Copies rather than moves, so the file stays where it is (a thumbnail about to be overwritten).</summary>
        public static void CopyFileToTempDeleted(string path, string tempPath, bool sibling)
        {
            if (!CheckSource(path, sibling))
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(tempPath));
            File.Copy(path, tempPath, true);
        }

        public static void CopyFileFromTempDeleted(string tempPath, string path, bool sibling)
        {
            if (!CheckSource(tempPath, sibling))
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Copy(tempPath, path, true);
        }

        public static void MoveDirectoryToTempDeleted(string path, string tempPath)
        {
            if (!Directory.Exists(path))
            {
                Debug.LogError("No folder to move aside at " + path);
                return;
            }
            DeletePath(tempPath);
            Directory.CreateDirectory(Path.GetDirectoryName(tempPath));
            Directory.Move(path, tempPath);
        }

        public static void RestoreDirectoryFromTempDeleted(string tempPath, string path)
        {
            if (!Directory.Exists(tempPath))
            {
                Debug.LogError("No folder to restore at " + tempPath);
                return;
            }
            DeletePath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            Directory.Move(tempPath, path);
        }

        /// <summary>
        /// Swaps the file at the temp path with the one at the target path. Each keeps its own
        /// extension, so a replacing file of another type (a .jpg for a .png) lands beside its name
        /// with its own extension, and the replaced one waits under the temp name with its
        /// extension. Returns both paths as they are after the swap, for the next swap.
        /// </summary>
        public static (string, string) SwapFileUpdateExtension(string tempPath, string targetPath, bool sibling = false)
        {
            bool tempExists = File.Exists(tempPath);
            bool targetExists = File.Exists(targetPath);
            if (!tempExists && !targetExists)
            {
                if (!sibling)
                    Debug.LogError($"Nothing to swap at {tempPath} or {targetPath}");
                return (tempPath, targetPath);
            }

            string newTargetPath = tempExists ? Path.ChangeExtension(targetPath, Path.GetExtension(tempPath)) : targetPath;
            string newTempPath = targetExists ? Path.ChangeExtension(tempPath, Path.GetExtension(targetPath)) : tempPath;

            string parked = null;
            if (targetExists)
            {
                parked = GetEmptyTempPath();
                File.Move(targetPath, parked);
            }
            if (tempExists)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(newTargetPath));
                File.Move(tempPath, newTargetPath);
            }
            if (parked != null)
                File.Move(parked, newTempPath);

            // A side that was empty before the swap is empty after it: keep its old path.
            return (targetExists ? newTempPath : tempPath, tempExists ? newTargetPath : targetPath);
        }

        private static bool CheckSource(string path, bool sibling)
        {
            if (File.Exists(path))
                return true;
            if (!sibling)
                Debug.LogError("Missing procedure file " + path);
            return false;
        }

        private static void DeletePath(string path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
                else if (Directory.Exists(path))
                    Directory.Delete(path, true);
            }
            catch (Exception e)
            {
                Debug.LogWarning($"Could not delete {path}: {e.Message}");
            }
        }

        public static Pose GetMainCameraPose()
        {
            var camera = Camera.main;
            return camera == null ? Pose.identity : new Pose(camera.transform.position, camera.transform.rotation);
        }

        /// <summary>
        /// A pose in front of the camera along forward, turned to face the camera about the up
        /// axis. Without offsetXZ it lies displacement along forward; with it, offsetXZ along the
        /// level forward at eye height. A given object is pushed back by its size so it does not
        /// reach into the camera. With a player the pose is in the player's procedure space, as
        /// procedure content stores it.
        /// </summary>
        public static Pose PlaceInFrontOfCamera(Pose cameraPose, Vector3 forward, float displacement = 2f, GameObject gameObject = null,
            ProcedurePlayer player = null, float offsetXZ = 0f)
        {
            if (forward == Vector3.zero)
                forward = cameraPose.forward;
            var levelForward = new Vector3(forward.x, 0f, forward.z);
            if (levelForward.sqrMagnitude < 1e-6f)
                levelForward = new Vector3(cameraPose.forward.x, 0f, cameraPose.forward.z);
            if (levelForward.sqrMagnitude < 1e-6f)
                levelForward = Vector3.forward;
            levelForward.Normalize();

            float extraDistance = 0f;
            if (gameObject != null)
            {
                var renderers = gameObject.GetComponentsInChildren<Renderer>();
                if (renderers.Length > 0)
                {
                    var bounds = renderers[0].bounds;
                    foreach (var r in renderers.Skip(1))
                        bounds.Encapsulate(r.bounds);
                    extraDistance = bounds.extents.magnitude;
                }
            }

            Vector3 position = offsetXZ > 0f
                ? cameraPose.position + levelForward * (offsetXZ + extraDistance)
                : cameraPose.position + forward.normalized * (displacement + extraDistance);
            Quaternion rotation = Quaternion.LookRotation(-levelForward, Vector3.up);

            var parent = player != null ? player.ProcedureElementsParent : null;
            if (parent != null)
            {
                position = parent.InverseTransformPoint(position);
                rotation = Quaternion.Inverse(parent.rotation) * rotation;
            }
            return new Pose(position, rotation);
        }

        /// <summary>Asks for one local content file with the given extensions; null or empty when cancelled.</summary>
        public static async Task<string> PromptForContent(string title, string filterTitle, params string[] extensions)
        {
            var selection = new TaskCompletionSource<string>();
            SimpleFileBrowser.FileBrowser.SetFilters(false, extensions.Select(e => new SimpleFileBrowser.FileBrowser.Filter(filterTitle, e)).ToArray());
            if (extensions.Length > 0)
                SimpleFileBrowser.FileBrowser.SetDefaultFilter(extensions[0]);
            if (!SimpleFileBrowser.FileBrowser.ShowLoadDialog(paths => selection.TrySetResult(paths.FirstOrDefault()),
                    () => selection.TrySetResult(null), SimpleFileBrowser.FileBrowser.PickMode.Files, false, null, null, title, "Select"))
                return null;
            return await selection.Task;
        }

        /// <summary>
        /// A content name no bundle of the procedure uses yet, starting from the given one. When
        /// askUser is set the user may change it; a taken name is asked for again, and cancelling
        /// gives null.
        /// </summary>
        public static async Task<string> PromptForUniqueContentName(string contentName, LocalizedBundle.ContentGroupId groupId,
            ProcedurePlayer player, bool askUser)
        {
            var loader = player.LocalizedLoader;
            string name = loader.GetUnusedObjectName(FileUtil.GetSafeFilename(contentName ?? ""), null, groupId);
            if (!askUser)
                return name;

            string header = "Name the new content";
            while (true)
            {
                var typed = await MonoSingleton<PopupManager>.Instance.CallInputPopupAsync(header, name, PopupManager.MessageType.Input,
                    new List<PopupButton> { new PopupButton("Cancel"), new PopupButton("Ok") }, SynergyPopup.ColorTheme.Light,
                    "ProcedureContentUtility_UniqueName");
                if (typed == null)
                    return null;
                typed = FileUtil.GetSafeFilename(typed.Trim());
                if (!string.IsNullOrEmpty(typed) && loader.CheckForNameInAnyBundle(typed, groupId) == null)
                    return typed;
                header = $"\"{typed}\" is taken, choose another name";
                name = loader.GetUnusedObjectName(typed, null, groupId);
            }
        }

        /// <summary>
        /// Processes a model for import into outputFolder under name (or the file's own name) as
        /// the settings ask: the largest texture side, KTX texture compression and Draco mesh
        /// compression, done by the glTF-Transform command line tool. Without the tool, or when
        /// the settings ask for nothing, the model is taken as it is. Returns the processed file's
        /// path, or null and why.
        /// </summary>
        public async Task<(string outputPath, string error)> ProcessSingleContentFileAsync(string file, string outputFolder, string name,
            ModelProcessingSettings settings, Action<string, float> progress)
        {
            if (!File.Exists(file))
                return (null, "The file " + file + " does not exist");
            if (!string.Equals(Path.GetExtension(file), ".glb", StringComparison.OrdinalIgnoreCase))
                return (null, "Only .glb models can be processed");

            Directory.CreateDirectory(outputFolder);
            var outputPath = Path.Combine(outputFolder, (string.IsNullOrEmpty(name) ? Path.GetFileNameWithoutExtension(file) : name) + ".glb");
            progress?.Invoke("Copying " + Path.GetFileName(file), 0f);
            await Task.Run(() => File.Copy(file, outputPath, true));

            var steps = new List<(string label, string args)>();
            if (settings?.TextureResolutionLimit != null)
                steps.Add(("Resizing textures", $"resize --width {settings.TextureResolutionLimit} --height {settings.TextureResolutionLimit}"));
            if (settings != null && settings.KTX == ModelProcessingSettings.KTXProcessingMode.ETC1S)
                steps.Add(("Compressing textures (ETC1S)", "etc1s"));
            if (settings != null && settings.KTX == ModelProcessingSettings.KTXProcessingMode.UASTC)
                steps.Add(("Compressing textures (UASTC)", "uastc"));
            if (settings != null && settings.Draco == ModelProcessingSettings.DracoProcessingMode.Draco)
                steps.Add(("Compressing meshes (Draco)", "draco"));

            for (int i = 0; i < steps.Count; i++)
            {
                progress?.Invoke(steps[i].label, (i + 1f) / (steps.Count + 1f));
                var (ran, _, stdErr) = await ProcessUtil.Execute("gltf-transform", $"{steps[i].args} \"{outputPath}\" \"{outputPath}\"", 300000);
                if (!ran)
                {
                    progress?.Invoke(steps[i].label + " skipped: " + (string.IsNullOrEmpty(stdErr) ? "gltf-transform is not available" : stdErr.Trim()), 1f);
                    Debug.LogWarning($"[ProcedureContentUtility] {steps[i].label} skipped for {outputPath}: {stdErr}");
                }
            }
            progress?.Invoke("Done", 1f);
            return (outputPath, null);
        }

        /// <summary>
        /// Compresses an image to KTX2 with toktx beside it and returns that file. Without toktx
        /// the image is kept as it is (a copy beside it), which the thumbnail loaders read too.
        /// </summary>
        public static async Task<(bool success, string path)> ConvertImageFileToKTXAsync(string imagePath)
        {
            if (!File.Exists(imagePath))
                return (false, null);
            var ktxPath = Path.ChangeExtension(imagePath, ".ktx2");
            var (ran, _, stdErr) = await ProcessUtil.Execute("toktx", $"--t2 --genmipmap \"{ktxPath}\" \"{imagePath}\"", 120000);
            if (ran && File.Exists(ktxPath))
                return (true, ktxPath);

            Debug.LogWarning($"[ProcedureContentUtility] toktx did not compress {imagePath} ({stdErr?.Trim()}); the image is kept uncompressed");
            var copyPath = imagePath + ".copy";
            File.Copy(imagePath, copyPath, true);
            return (true, copyPath);
        }
    }
}
