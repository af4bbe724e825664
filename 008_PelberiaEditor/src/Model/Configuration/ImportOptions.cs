using System.Collections.Immutable;

namespace Pelberia.Editor.Model.Configuration;

/// <summary>
/// The folders last used by each import and the images recently imported as slides. Paths load as
/// null when never set.
/// </summary>
public class ImportOptions : OptionsBase<ImportOptions>
{
    public string? LastImportVideoPath { get; set; }

    public string? LastImportImageSlidePath { get; set; }

    public string? LastImportEditPath { get; set; }

    public string? LastImportClipsXmlPath { get; set; }

    public string? LastImportTaggingTemplatePath { get; set; }

    public ImmutableList<RecentImageSlide>? RecentlyUsedImagesList { get; set; }
}
