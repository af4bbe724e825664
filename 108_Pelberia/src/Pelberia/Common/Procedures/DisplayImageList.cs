/*
 * Image content list. Backend additions open the thumbnail browser for images and import the
 * chosen file into this list. Local additions go through the image importer's new-element flow.
 */
using Pelberia.Common.Setup;
using System;
using Pelberia.Common.JsonEditor;
using UnityEngine;
using BelvoTo.ContentSystem;
using BelvoTo.InternalBackend;

namespace Pelberia.Common.Procedures
{
    public class DisplayImageList : DisplayBaseContentList<ImageContentConfiguration>
    {
        protected override void NewElementFromBackend()
        {
            CommonWristMenuSetup.ContentThumbnailBrowserInstance.OpenBrowser(ContentType.Image, true, SpawnFromBackend, false);
        }

        private async void SpawnFromBackend(BackendFileInfo file)
        {
            await ProcedureContentImport.ImageImport.DoNewBackendElement(_tracker, file, "common");
        }
        protected async override void NewElementFromFile()
        {
            await ProcedureContentImport.ImageImport.DoNewElementClicked(_tracker);
        }
    }
}
