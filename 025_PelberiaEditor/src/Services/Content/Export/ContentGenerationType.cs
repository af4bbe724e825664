/*
 * Two kinds of generated output, with Csv as the default value 0.
 */
namespace Pelberia.Editor.Services.Content.Export;

public enum ContentGenerationType
{
    Csv,
    Video
}
