/*
 * Video content list. Local additions go through the video importer's new-element flow. Backend
 * additions open the thumbnail browser for videos and import the chosen file into this list with
 * the "common" tag.
 */
using Pelberia.Common.Setup;
using BelvoTo.ContentSystem;
using BelvoTo.InternalBackend;
using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
    public class DisplayVideoList : DisplayBaseContentList<VideoContentConfiguration>
    {
        protected async override void NewElementFromFile()
        {
            await ProcedureContentImport.VideoImport.DoNewElementClicked(_tracker);
        }

        protected override void NewElementFromBackend()
        {
            CommonWristMenuSetup.ContentThumbnailBrowserInstance.OpenBrowser(ContentType.Video, true, SpawnFromBackend, false);
        }

        private async void SpawnFromBackend(BackendFileInfo file)
        {
            await ProcedureContentImport.VideoImport.DoNewBackendElement(_tracker, file, "common");
        }
    }
}
