namespace Pelberia.Editor.Model.Enums;

/// <summary>
/// Export target: a folder, an edit, or a CSV file.
/// </summary>
public enum ExportDestination
{
    Folder,
    DaltatoEdit,
    Csv,
    Library,
    Editor,
    Download
}
