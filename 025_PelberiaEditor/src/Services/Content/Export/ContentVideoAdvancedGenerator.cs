/*
 * Exports every item that has a playback range as its own video in the export folder, one item at
 * a time in list order. Each item is awaited through the base class until cached. Progress is
 * reported with the item's zero-based position, and the base GenerateContent produces the item
 * under a one-based number. A failed item makes the result false, but later items are still
 * exported.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Client;
using Pelberia.Client.Media.Core.Contracts;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.SourceManager.VMS.Services;

namespace Pelberia.Editor.Services.Content.Export
{
    internal class ContentVideoAdvancedGenerator : ContentVideoGenerator
    {
        private readonly IFileSystemHelper _fileSystemHelper;

        public ContentVideoAdvancedGenerator(ILocalStoragePathBuilderFactory assetLocator,
            IOriginalVideoLinkProvider originalVideoLinkProvider,
            IUserConfigurationService userConfigurationService, ITextOverlayContentGenerator textOverlayContentGenerator,
            IFileSystemHelper fileSystemHelper, IEncodeClientProvider encoderClientProvider, string path,
            bool includeTextOverlay, IExportProgress progress, IMediaFileAnalyzer mediaFileAnalyzer, string videoFolder = "video") :
            base(assetLocator,
                originalVideoLinkProvider, userConfigurationService, textOverlayContentGenerator, 
                fileSystemHelper, encoderClientProvider, path,
                includeTextOverlay, progress, mediaFileAnalyzer, videoFolder)
        {
            _fileSystemHelper = fileSystemHelper;
        }

        protected override async Task<bool> GenerateAsyncInternal(IEnumerable<IExportContent> items, CancellationToken token)
        {
            // With no items left, the method returns true before the export folder is created.
            var itemsList = items.Where(i => i.HasPlaybackRange()).ToList();

            if (!itemsList.Any())
                return true;

            _fileSystemHelper.DirectoryEnsureExists(ExportPath);

            var entity = itemsList.GetExportEntityName();
            var isSuccess = true;
            var index = 0;
            while (index < itemsList.Count)
            {
                var item = itemsList[index];
                await WaitUntilCached(item, index, token);

                // Unlike the edit-file export, cancellation here throws instead of returning a
                // result.
                token.ThrowIfCancellationRequested();
                
                // Progress is reported before the item is generated, so the reported position
                // equals the count of finished items.
                Progress?.ReportItem(index, itemsList.Count, item, entity);
                if (!await GenerateContent(index + 1, item, token))
                    isSuccess = false;
                
                index++;
            }

            return isSuccess;
        }
    }
}
