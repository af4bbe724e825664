namespace Pelberia.Editor.Model.Enums;

/// <summary>
/// Export target: a folder, an edit, or a CSV file.
/// </summary>
public enum ExportDestination
{
    Folder,
    DaltatoEdit,
    Csv,
    Download,
    // The export dialog's names: its clips (MP4) go to a folder, its copy of the edit is the edit file.
    Library = DaltatoEdit,
    Editor = Folder
}
