/*
 * Shows an image content entry in the editor along with its reference count. The presented file
 * path goes straight to the image displayer, and replace actions route through the shared image
 * importer with the "common" tag.
 */
using Pelberia.Common.JsonEditor;
using System;
using TMPro;
using UnityEngine;
using Pelberia.Common.Setup;
using BelvoTo.ContentSystem;
using BelvoTo.InternalBackend;
using Synergy.Modules.PopupSystem;
using static Pelberia.Common.JsonEditor.ProcedureDependencies;

namespace Pelberia.Common.Procedures
{
    public class DisplayImageContentConfiguration : DisplayBaseContentConfiguration<ImageContentConfiguration>
    {
        [SerializeField] private TMP_Text _refCountText;

        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            // The comparison must happen before base.SetTracker replaces _tracker; true means the
            // same tracker is being set again.
            bool reloadContent = _tracker == tracker;
            base.SetTracker(tracker);
            MultiLanguageSetTracker(ContentType.Image, ProcedureContentImport.ImageImport, reloadContent);
        }

        protected override void PresentFile(string filePath, bool foundFallback)
        {
            // Base handles fallback logic and ui presenting
            base.PresentFile(filePath, foundFallback);

            // Image doesn't need a thumbnail, the file is already ready to be loaded to a texture
            if (_imageLoaderAndDisplayer != null)
            { 
                _imageLoaderAndDisplayer.SetImageToPath(filePath);
            }
        }

        public override void QuickUpdate()
        {
            //Base quick update do language refresh
            base.QuickUpdate();
            ImageContentConfiguration uiContent = _tracker.Value as ImageContentConfiguration;
            // References to this image are counted by UID, and a null configuration passes a null
            // UID.
            UpdateRefCount(_refCountText, uiContent?.UID, ProcedureDependencies.DepClass.Image);
        }

        protected async override void ReplaceFromBackend(BackendFileInfo file)
        {
            // Replacement targets this element's tracker, not the list.
            await ProcedureContentImport.ImageImport.DoReplaceBackendElement(_tracker, file, "common");
        }

        protected async override void OverwriteLocalClicked()
        {
            await ProcedureContentImport.ImageImport.DoReplaceFromLocalFile(_tracker, "common");
        }
    }
}
