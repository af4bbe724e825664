/*
 * Shows a video content entry in the editor along with its reference count. The displayed image is
 * a thumbnail file stored beside the video, and replace actions route through the shared video
 * importer with the "common" tag.
 */
using Pelberia.Common.JsonEditor;
using System.IO;
using TMPro;
using UnityEngine;
using BelvoTo.ContentSystem;
using Pelberia.Common.Setup;
using BelvoTo.InternalBackend;
using Synergy.Modules.PopupSystem;

namespace Pelberia.Common.Procedures
{
    public class DisplayVideoContentConfiguration : DisplayBaseContentConfiguration<VideoContentConfiguration>
    {
        [SerializeField] private TMP_Text _refCountText;

        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            // The same-tracker check must come before base.SetTracker, which replaces _tracker.
            bool reloadContent = _tracker == tracker;
            base.SetTracker(tracker);
            MultiLanguageSetTracker(ContentType.Video, ProcedureContentImport.VideoImport, reloadContent);
        }

        protected override void PresentFile(string filePath, bool foundFallback)
        {
            // Base handles fallback logic and ui presenting
            base.PresentFile(filePath, foundFallback);

            if (_imageLoaderAndDisplayer == null) return;

            // The thumbnail sits beside the video with its extension swapped, e.g.
            // "clips/intro.mp4" becomes "clips/intro.thumbnail". A null path is passed on as null.
            if (filePath != null)
                filePath = Path.ChangeExtension(filePath, ".thumbnail");

            _imageLoaderAndDisplayer.SetImageToPath(filePath);
        }


        public override void QuickUpdate()
        {
            base.QuickUpdate();

            // Match it with references
            VideoContentConfiguration uiContent = _tracker.Value as VideoContentConfiguration;
            // References to this video are counted by its UID.
            UpdateRefCount(_refCountText, uiContent.UID, ProcedureDependencies.DepClass.Video);
        }

        protected async override void ReplaceFromBackend(BackendFileInfo file)
        {
            await ProcedureContentImport.VideoImport.DoReplaceBackendElement(_tracker, file, "common");
        }

        protected async override void OverwriteLocalClicked()
        {
            await ProcedureContentImport.VideoImport.DoReplaceFromLocalFile(_tracker, "common");
        }
    }
}
