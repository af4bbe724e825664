/*
 * Names the export index file and its format version; being const, both are compiled into their
 * callers.
 */
namespace Pelberia.Editor.Services.Content.Export;

public static class IndexSerialization
{
    public const string Version = "2.0";
    public const string IndexFile = "Index";
}
