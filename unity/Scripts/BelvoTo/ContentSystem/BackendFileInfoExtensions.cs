using System;
using System.Text;
using BelvoTo.InternalBackend;
using Newtonsoft.Json;
using SynergyXR.ContentProcessingModule.Analyzer;
using SynergyXR.ContentProcessingModule.ContentMetadata;
using SynergyXR.ContentProcessingModule.Validation;
using UnityEngine;

namespace BelvoTo.ContentSystem
{
    /// <summary>What the content system knows of a workspace file beyond its listing: its measured content and its size in the scene.</summary>
    public static class BackendFileInfoExtensions
    {
        /// <summary>The report of the file's content, from the content metadata kept with it; null when there is none.</summary>
        public static ContentReport GetContentReport(this BackendFileInfo fileInfo, ValidationConstants validationConstants)
        {
            var metadata = fileInfo.GetContentMetadata();
            return metadata == null ? null : SynergyXR.ContentProcessingModule.Util.Analyzer.CreateContentReport(metadata, validationConstants);
        }

        /// <summary>The content metadata uploaded with the file (kept in the cache beside it), or null.</summary>
        public static Metadata GetContentMetadata(this BackendFileInfo fileInfo)
        {
            var storage = ContentSystemManager.Instance != null ? ContentSystemManager.Instance.StorageManager : null;
            if (fileInfo == null || storage == null)
                return null;
            byte[] bytes = null;
            storage.GetContentMetadata(fileInfo, read => bytes = read, _ => { });
            if (bytes == null)
                return null;
            var type = DataManagement.FileUtilities.GetContentTypeFromFileInfo(fileInfo) switch
            {
                ContentType.Model or ContentType.Environment or ContentType.Scene => typeof(ModelMetadata),
                ContentType.Image => typeof(ImageMetadata),
                ContentType.Video => typeof(VideoMetadata),
                ContentType.Audio => typeof(AudioMetadata),
                ContentType.Document => typeof(DocumentMetadata),
                ContentType.Procedure => typeof(ProcedureMetadata),
                _ => typeof(Metadata),
            };
            try
            {
                return (Metadata)JsonConvert.DeserializeObject(Encoding.UTF8.GetString(bytes), type);
            }
            catch (Exception e)
            {
                Debug.LogWarning($"[BackendFileInfo] The content metadata of {fileInfo.GetDisplayTitle()} could not be read: {e.Message}");
                return null;
            }
        }

        /// <summary>The size a model file takes in the scene, when a model made from it is loaded; false when that is not known.</summary>
        public static bool GetModelBounds(this BackendFileInfo fileInfo, out Bounds bounds)
        {
            bounds = default;
            var storage = ContentSystemManager.Instance != null ? ContentSystemManager.Instance.StorageManager : null;
            var model = fileInfo?.id != null ? storage?.GetUnityObjectFromCache(storage.GetLocalPath(fileInfo)) : null;
            if (model == null)
                return false;
            var renderers = model.GetComponentsInChildren<Renderer>();
            if (renderers.Length == 0)
                return false;
            bounds = renderers[0].bounds;
            for (int i = 1; i < renderers.Length; i++)
                bounds.Encapsulate(renderers[i].bounds);
            return true;
        }
    }
}
