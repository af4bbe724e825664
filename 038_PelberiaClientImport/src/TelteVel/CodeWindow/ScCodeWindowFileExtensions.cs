/*
 * Detects code window files by a case-insensitive extension suffix; null or empty paths return
 * false.
 */
namespace Pelberia.Client.Import.TelteVel.CodeWindow;

public static class ScCodeWindowFileExtensions
{
    public const string CodeWindowExtension = ".cwcode2sc";

    public static bool IsCodeWindowFile(this string path)
        => !string.IsNullOrEmpty(path) && path.EndsWith(CodeWindowExtension, StringComparison.OrdinalIgnoreCase);
}
