/*
 * Renders every item that has a playback range into one MP4 named after the export title. The base
 * GenerateContent turns each cached item into a numbered part of a SingleMp4Build, placed at a
 * running start offset. Items not yet cached are skipped and mark the export as incomplete. The
 * build is logged as JSON, and then an encoder concatter writes it into the export folder,
 * stopping if the token is canceled. The cleanup handle returned for each part is held until the
 * method ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using Pelberia.Client;
using Pelberia.Client.Media.Core.Contracts;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.SourceManager.VMS.Services;
using Pelberia.Vid.Sdk.Model.Cut;
using Pelberia.Vid.Sdk.Service.Concat;

namespace Pelberia.Editor.Services.Content.Export
{
    internal class ContentSingleVideoGenerator : ContentVideoGenerator
    {
        private readonly IFileSystemHelper _fileSystemHelper;
        private readonly IEncodeClientProvider _encodeClientProvider;
        private readonly string _title;
        
        public ContentSingleVideoGenerator(ILocalStoragePathBuilderFactory assetLocator, IOriginalVideoLinkProvider originalVideoLinkProvider,IUserConfigurationService userConfigurationService, 
            ITextOverlayContentGenerator textOverlayContentGenerator, IFileSystemHelper fileSystemHelper,
            IEncodeClientProvider encodeClientProvider, string title, string path, bool includeTextOverlay, 
            IExportProgress progress, IMediaFileAnalyzer mediaFileAnalyzer, string videoFolder = "video") : 
            base(assetLocator, originalVideoLinkProvider, userConfigurationService, textOverlayContentGenerator, 
                    fileSystemHelper,encodeClientProvider, path, includeTextOverlay, progress, mediaFileAnalyzer, videoFolder)
        {
            _fileSystemHelper = fileSystemHelper;
            _encodeClientProvider = encodeClientProvider;
            _title = title;
        }
        
        protected override async Task<bool> GenerateAsyncInternal(IEnumerable<IExportContent> items, CancellationToken token)
        {
            Build.IsSingleFile = true;
            
            // Items without a playback range are dropped. If none remain, the export counts as
            // successful and the encoder never runs.
            var itemsList = items.Where(i => i.HasPlaybackRange()).ToList();
            
            if (!itemsList.Any())
                return true;

            var concatter = _encodeClientProvider.CreateConcatter();
            concatter.Progressed += (object s, EventProgressed e) => Concatter_Progressed(e, itemsList);
            concatter.Traced += Concatter_Traced;
            concatter.Errored += Concatter_Errored;
            
            var build = new SingleMp4Build();
            var hasMissingItem = false;
            var itemStartOffset = 0L;
            var index = 0;

            // This is disposed when the method returns, which is after the concatter finishes, so
            // the resources of each part stay alive for the whole encode.
            using var compositeCleanup = new System.Reactive.Disposables.CompositeDisposable();

            Progress.ReportStage(0,  "Exporting ...");
            
            foreach (var item in itemsList)
            {
                // Uncached items are not waited for. They add no part, take no index and do not
                // advance the offset.
                if (item.Cached != CacheState.Cached)
                {
                    hasMissingItem = true;
                    continue;
                }
                else
                    await item.PopulateRealDuration(MediaFileAnalyzer);
                    
                // The pre-increment numbers parts from 1 over cached items only: the sequence
                // cached, uncached, cached gives parts 1 and 2.
                var (partSuccess, partCleanup) = await GenerateContent(++index, item, (ulong)itemStartOffset, build);

                if (!partSuccess)
                    hasMissingItem = true;
                
                compositeCleanup.Add(partCleanup);

                // An untrimmed item with a probed real duration advances the offset by that
                // duration; any other item advances it by its playback duration. For example,
                // durations of 5000 and then 3000 place the second part at offset 5000 and the
                // next one at 8000.
                var duration = item is IPlaybackRangeNotSupported
                {
                    RealDuration: not null
                } noPlaybackRange && !item.HasTrim()
                    ? noPlaybackRange.RealDuration!.Value
                    : item.GetPlaybackDuration();
                itemStartOffset += (long)duration;
            }

            var buildJson = Newtonsoft.Json.JsonConvert.SerializeObject(build);
            Log.Information("Serialized build {BuildJson}", buildJson);

            var validFileName = GetValidFileName();
            
            var exportedFullFileName = System.IO.Path.Combine(ExportPath, validFileName);
            _fileSystemHelper.DirectoryEnsureExists(ExportPath);
            
            // The loop above never checks the token, so cancellation acts only by stopping the
            // running concatter.
            token.Register(() => { concatter.Stop(); });
            var result = await concatter.Start(build, exportedFullFileName, VideoWidth, VideoHeight, false);
            if (!result.Success)
                Log.Error("Export failed with error {Error}", result.Error.Message);

            // A successful encode still reports failure when any item was skipped or its part
            // failed.
            return result.Success && !hasMissingItem;
        }

        private string GetValidFileName()
        {
            // Each character that is invalid in file names on the current platform becomes an
            // underscore, so the title 'A/B' gives 'A_B.mp4'.
            var errorChars = System.IO.Path.GetInvalidFileNameChars();
            var validFileName = new StringBuilder(_title + ".mp4");
            foreach (var invalidChar in errorChars)
                validFileName.Replace(invalidChar, '_');
            
            return validFileName.ToString();
        }
    }
}
