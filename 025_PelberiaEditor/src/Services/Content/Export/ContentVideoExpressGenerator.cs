using Pelberia.Client;
using Pelberia.Client.Media.Core.Contracts;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.SourceManager.VMS.Services;

namespace Pelberia.Editor.Services.Content.Export;

/// <summary>
/// The express export: one video file per item like the advanced export, without the text
/// overlays of the clips (slides keep theirs).
/// </summary>
internal class ContentVideoExpressGenerator : ContentVideoAdvancedGenerator
{
    public ContentVideoExpressGenerator(ILocalStoragePathBuilderFactory assetLocator,
        IOriginalVideoLinkProvider originalVideoLinkProvider,
        IUserConfigurationService userConfigurationService, ITextOverlayContentGenerator textOverlayContentGenerator,
        IFileSystemHelper fileSystemHelper, IEncodeClientProvider encoderClientProvider, string path,
        IExportProgress progress, IMediaFileAnalyzer mediaFileAnalyzer, string videoFolder = "video") :
        base(assetLocator, originalVideoLinkProvider, userConfigurationService, textOverlayContentGenerator,
            fileSystemHelper, encoderClientProvider, path, false, progress, mediaFileAnalyzer, videoFolder)
    {
    }
}
