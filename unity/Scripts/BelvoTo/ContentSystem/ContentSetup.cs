using BelvoTo.InternalBackend;
using UnityEngine;

namespace BelvoTo.ContentSystem
{
    /// <summary>
    /// One piece of content a viewer shows: the workspace file it comes from, where its file is on
    /// this device once downloaded, and the object made of it once loaded.
    /// </summary>
    public class ContentSetup
    {
        public BackendFileInfo File;
        public string Title;
        /// <summary>Content made from this one that is shown in its place (an environment's processed model), if any.</summary>
        public ContentSetup ChildSetup;
        [Newtonsoft.Json.JsonIgnore]
        public string LocalFilePath;
        [Newtonsoft.Json.JsonIgnore]
        public GameObject Model;

        public string GetDisplayTitle()
        {
            if (!string.IsNullOrEmpty(Title))
            {
                return Title;
            }
            return File?.GetDisplayTitle() ?? System.IO.Path.GetFileNameWithoutExtension(LocalFilePath ?? "") ?? "";
        }
    }
}
