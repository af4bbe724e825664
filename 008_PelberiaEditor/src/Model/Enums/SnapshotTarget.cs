/*
 * Values start at 1, so the default value 0 names neither Clipboard nor File.
 */
namespace Pelberia.Editor.Model.Enums;

public enum SnapshotTarget
{
    Clipboard = 1,
    File = 2
}
