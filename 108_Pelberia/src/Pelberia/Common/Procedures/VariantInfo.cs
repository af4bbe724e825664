/*
 * Metadata for one imported variant of a file: language, source, import time, processing settings
 * and, for workspace imports, backend identifiers. Two factories set the source and stamp the
 * import time; GetDisplayFileName and GetTooltip turn the source into user-facing text.
 */
using System;
using SynergyXR.ContentProcessingModule.Types;
using BelvoTo.InternalBackend;

namespace Pelberia.Common.Procedures
{
public class VariantInfo
{
    public string LanguageCode;
    public string ImportedFileName;
    /// <summary>
    /// Both factories set this from DateTime.UtcNow, so tooltips show UTC time.
    /// </summary>
    public DateTime Imported;
    public ImportSource Source;
    public ModelProcessingSettings ModelProcessingSettings;
    public string ID;
    public string WorkspaceID;
    public string MD5;
    public string Title;

    public string GetDisplayFileName()
    {
        switch (Source)
        {
            case ImportSource.Unknown:
                return string.Empty;
            case ImportSource.LocalFile:
                return ImportedFileName;
            case ImportSource.Workspace:
                return $"{Title} (workspace)";
            default:
                // Any ImportSource outside the three handled cases throws instead of returning
                // text.
                throw new ArgumentOutOfRangeException();
        }
    }

    public string GetTooltip()
    {
        // Appends three settings lines when ModelProcessingSettings is non-null, otherwise adds
        // nothing to the tooltip.
        string TextureCompressionInformation() =>
            ModelProcessingSettings is { } modelProcessingSettings
                ? $"\nTexture size limit: {modelProcessingSettings.TextureResolutionLimit}" +
                  $"\nTexture compression: {modelProcessingSettings.KTX}" +
                  $"\nMesh compression: {modelProcessingSettings.Draco}"
                : string.Empty;

        switch (Source)
        {                  
            case ImportSource.Unknown:
                return string.Empty;
            case ImportSource.LocalFile:
                return $"Imported from local files {Imported:yyyy-MM-dd HH:mm}{TextureCompressionInformation()}";
            case ImportSource.Workspace:
                return $"Imported from workspace {Imported:yyyy-MM-dd HH:mm}{TextureCompressionInformation()}";
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Local imports leave ID, WorkspaceID, MD5 and Title null; display uses ImportedFileName
    /// instead.
    /// </summary>
    public static VariantInfo FromLocal(string locale, string fileName) => new VariantInfo
    {
        LanguageCode = locale, 
        ImportedFileName = fileName,
        Imported = DateTime.UtcNow,
        Source = ImportSource.LocalFile
    };

    /// <summary>
    /// Title stays null when the file has no MetaData, since the null-conditional avoids throwing.
    /// </summary>
    public static VariantInfo FromWorkspace(string locale, BackendFileInfo file) => new VariantInfo
    {
        LanguageCode = locale, 
        ImportedFileName = file.originalFileName,
        Imported = DateTime.UtcNow,
        Source = ImportSource.Workspace,
        ID = file.id,
        WorkspaceID = file.workspaceIdentifier,
        MD5 = file.md5,
        Title = file.MetaData?.Title
    };
}
}
