/*
 * Describes a file type for shell registration: its extension, ProgId, description, icon and an
 * InternalId GUID string, which ApplicationWindows uses as the CLSID of the ClickOnce icon
 * handler. The two concrete classes fix these values for the edit-export and tagging-template
 * types, and their extensions come from Constants.
 */
using System.IO;
using Pelberia.Editor.Model;

namespace Pelberia.Editor.App.Services;

internal abstract class FileAssociation
{
    /// <summary>
    /// A relative path; SetAddRemoveProgramsIcon prefixes it with the assembly's folder.
    /// </summary>
    internal static readonly string AppIconFile = Path.Combine("Resources", "appIcon.ico");
    public abstract string Extension { get; }

    public virtual string DefaultIcon => AppIconFile;

    public virtual string? Description { get; }

    public abstract string InternalId { get; }

    public abstract string ProgId { get; }
}

internal class DaltatoEditFileAssociation : FileAssociation
{
    public override string Description => "Synergy Editor Edit file export";

    public override string Extension => Constants.ExportEdit.EditFileExtension;

    public override string ProgId => "Synergy.Editor.FileAssociation.daltato-edit";
    public override string InternalId => "{DE9F3FCA-C5FA-47B6-B29E-17F598E3A653}";
}

internal class DaltatoTmplFileAssociation : FileAssociation
{
    public override string Description => "Synergy Editor Tagging Template";

    public override string Extension => Constants.ExportTaggingTemplate.TaggingTemplateFileExtension;

    public override string ProgId => "Synergy.Editor.FileAssociation.daltato-tmpl";

    public override string InternalId => "{07595d3d-de28-40c5-aa36-af89e4472174}";
}
