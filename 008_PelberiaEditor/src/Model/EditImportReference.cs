/*
 * Active-edit reference that also carries the path of a file to import.
 */
namespace Pelberia.Editor.Model;

public class EditImportReference : EditActiveReference
{
    public string? ImportFilePath { get; set; }
}
